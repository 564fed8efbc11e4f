using UnityEngine;

public class PopupUI_Tutorial : Singleton_PrefabUI<PopupUI_Tutorial>
{
	public enum eTutorialStep
	{
		None = 0,
		HERO_SELECTSCREEN,
		YET_COMPLETE_BATTLE,
		JoinParty,
		Battle,
		HeroEnchant,
		Battle2,
		JoinParty2,
		ItemTake,
		ItemEquipEnchant,
		Shop,
		TUTORIAL_END,
		Completed = TUTORIAL_END,
		HeroEvolution,
		HeroDivide,
		HeroChangeExp,
		HeroTranscend,
		ItemEvolution,
		ItemSmelt,
		Champions,
		Antique,
		MAX,
	}

	private static MonoBehaviour GameCtrl;
	private static MonoBehaviour PlayerCtrl;

	private UILabel LbGuide;
	private GameObject GoIndicator;
	private int SubIndex;
	private eTutorialStep CurStep;
	private ScreenChanger.ECurrentUIState CurScreen;

	public static bool IsTutorial()
	{
		return Singleton<AccountInfo>.instance.Account.tutorialStep < eTutorialStep.Completed;
	}

	public static void SetGameController(MonoBehaviour InGameController)
	{
		GameCtrl = InGameController;
	}

	public static void SetPlayerController(MonoBehaviour InPlayerController)
	{
		PlayerCtrl = InPlayerController;
	}

	public override void Init()
	{
		LbGuide = transform.FindChild("Anchor_Bottom/Panel/LB_Guide").GetComponent<UILabel>();
		GoIndicator = transform.FindChild("Anchor_Center/Indicator").gameObject;
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
	}

	// 가이드는 팝업이 아니다: 열려 있어도 로비로 돌아가기(ReturnLobby)를 막지 않는다.
	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

	public void ProcessStep()
	{
		if (!IsTutorial())
			return;
		eTutorialStep step = Singleton<AccountInfo>.instance.Account.tutorialStep;
		// 가이드는 보이는 화면의 것이다 (Tutorial_<단계>_<화면>_<n>): 단계나 화면이 바뀌면 그 화면의 가이드를 처음부터 센다 (어느 길로 왔든, 다시 시작해도 같다).
		ScreenChanger.ECurrentUIState screen = ScreenChanger.StackFunc.Count > 0 ? ScreenChanger.StackFunc.Peek().state : ScreenChanger.ECurrentUIState.Lobby;
		ScreenChanger changer = FindObjectOfType(typeof(ScreenChanger)) as ScreenChanger;
		if (step != CurStep || screen != CurScreen)
		{
			CurStep = step;
			CurScreen = screen;
			SubIndex = 0;
		}
		// 화면이 바뀌는 동안 같은 화면에서 온 부름(떠나는 화면의 버튼, 새 화면을 여는 두 번째 부름)은 가이드를 넘기지 않는다.
		else if (changer != null && changer.isFadeOut)
			return;
		string key = string.Format("Tutorial_{0}_{1}_{2}", step, screen, ++SubIndex);
		if (Localization.Exists(key))
		{
			if (!gameObject.activeSelf)
				OpenWindow(null);
			LbGuide.text = Localization.Get(key);
			ShowIndicator(true);
			return;
		}
		// 로비의 단계는 그 단계의 일이 끝낸다 (파티 참가, 전투, 강화, 우편, 장착이 TutorialUpdate 를 보낸다): 화면의 가이드가 다해도 마지막 가이드가 남는다. 상점 단계는 상점 화면이 끝낸다.
		if (step >= eTutorialStep.JoinParty && !(step == eTutorialStep.Shop && screen == ScreenChanger.ECurrentUIState.Shop))
		{
			--SubIndex;
			return;
		}
		SubIndex = 0;
		ShowIndicator(false);
		CloseWindow(true);
		WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
		if (protocol != null)
		{
			protocol.SubStep = 0;
			protocol.Request(null, null);
		}
	}

	public void ShowIndicator(bool bShow)
	{
		GoIndicator.SetActive(bShow);
	}

	public void OnClickGuide()
	{
		ProcessStep();
	}
}
