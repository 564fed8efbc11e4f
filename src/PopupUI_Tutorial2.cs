/*
 * Guide for the content tutorials that come after the main tutorial ends. CheckTutorial opens the
 * next step only when its story map has been passed. ProcessStep then shows localized lines
 * "Tutorial_<step>_<n>" one per click and, when they run out, closes and requests a tutorial
 * update. bStartingNow is static, so only one run is active at a time. The Make methods build
 * local dummy hero and item records with a fixed UID.
 */
using UnityEngine;

public class PopupUI_Tutorial2 : Singleton_PrefabUI<PopupUI_Tutorial2>
{
	public static bool bStartingNow = false;
	public static bool bWaitOpenMessageBox = false;

	private UILabel LbGuide;
	private PopupUI_Tutorial.eTutorialStep CurStep;
	private int SubIndex;

	// 해당 컨텐츠가 열리는 스토리 맵 번호 (0 = 열림)
	public static int CheckOpen(PopupUI_Tutorial.eTutorialStep InStep)
	{
		// For HeroEvolution this gives 2 + 1 * 2 = 4, and for HeroDivide 2 + 2 * 2 = 6; each later
		// step needs two maps more.
		int iNeedMap = 2 + ((int)InStep - (int)PopupUI_Tutorial.eTutorialStep.HeroEvolution + 1) * 2;
		// The current map must be strictly greater; at map 4 HeroEvolution is still closed and 4
		// is returned.
		return Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap > iNeedMap ? 0 : iNeedMap;
	}

	private static PopupUI_Tutorial.eTutorialStep NextStep()
	{
		// This is the step after the account's current one, by enum value.
		return Singleton<AccountInfo>.instance.Account.tutorialStep + 1;
	}

	public static bool CheckTutorial()
	{
		if (PopupUI_Tutorial.IsTutorial())
			return false;
		PopupUI_Tutorial.eTutorialStep step = NextStep();
		// A step at or past MAX never opens.
		return step < PopupUI_Tutorial.eTutorialStep.MAX && CheckOpen(step) == 0;
	}

	public override void Init()
	{
		LbGuide = transform.FindChild("Anchor_Bottom/Panel/LB_Guide").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
	}

	// 가이드는 팝업이 아니다: 열려 있어도 로비로 돌아가기(ReturnLobby)를 막지 않는다.
	public override void OnEnable()
	{
	}

	/// <summary>
	/// Empty like OnEnable, so the base class's disable handling does not run for this guide.
	/// </summary>
	public override void OnDisable()
	{
	}

	public void ProcessStep()
	{
		if (!bStartingNow)
		{
			if (!CheckTutorial())
				return;
			// From here on, clicks skip the start checks and only move to the next line.
			bStartingNow = true;
			CurStep = NextStep();
			SubIndex = 0;
			OpenWindow(null);
		}
		// SubIndex counts from 1, so the first line for HeroEvolution is
		// "Tutorial_HeroEvolution_1".
		string key = string.Format("Tutorial_{0}_{1}", CurStep, ++SubIndex);
		if (Localization.Exists(key))
		{
			LbGuide.text = Localization.Get(key);
			return;
		}
		bStartingNow = false;
		CloseWindow(true);
		WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
		// The update is sent only if the account is still one step behind CurStep, so a step that
		// has already moved on is not sent again.
		if (protocol != null && NextStep() == CurStep)
		{
			protocol.SubStep = 0;
			protocol.Request(null, null);
		}
	}

	public HeroInfo MakeChangeExpConsumeDummy()
	{
		HeroInfo hInfo = new HeroInfo();
		// The fixed UID marks this as a local record, not an owned hero.
		hInfo.UID = "TutorialDummy";
		hInfo.ResID = 1001;
		hInfo.Level = 10;
		hInfo.Grade = 3;
		return hInfo;
	}

	public EquipmentInfo MakeItemSmeltDummy()
	{
		EquipmentInfo eInfo = new EquipmentInfo();
		eInfo.UID = "TutorialDummy";
		eInfo.ResID = 201;
		eInfo.Grade = 2;
		// The two options take the stat types from the item's status resource, with fixed values.
		ResItemStataus res = ResouceManager.instance.GetItemStatus(eInfo.ResID);
		eInfo.OptionList.Add(new ItemOptionInfo(res.Status01, 10f));
		eInfo.OptionList.Add(new ItemOptionInfo(res.Status02, 5f));
		return eInfo;
	}

	public EquipmentInfo MakeItemEvolutionDummy()
	{
		EquipmentInfo eInfo = MakeItemSmeltDummy();
		// The same record as the smelt dummy, with enchant 7 added.
		eInfo.Enchant = 7;
		return eInfo;
	}

	public EquipmentInfo MakeItemDivideDummy()
	{
		// Returns a new record shaped like the smelt dummy.
		return MakeItemSmeltDummy();
	}

	public void OnClickGuide()
	{
		ProcessStep();
	}
}
