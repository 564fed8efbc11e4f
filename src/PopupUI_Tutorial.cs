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

	public void ProcessStep()
	{
		if (!IsTutorial())
			return;
		eTutorialStep step = Singleton<AccountInfo>.instance.Account.tutorialStep;
		string key = string.Format("Tutorial_{0}_{1}", step, ++SubIndex);
		if (Localization.Exists(key))
		{
			if (!gameObject.activeSelf)
				OpenWindow(null);
			LbGuide.text = Localization.Get(key);
			ShowIndicator(true);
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
