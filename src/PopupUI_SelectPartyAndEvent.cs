/*
 * Party selection for an event dungeon. It shows the boss deck for the map, the difficulty label
 * and the current deck's four heroes. The caller's callback is kept in StartResult and runs only
 * after Enter passes the deck check. DeckOption tells the caller whether the popup was left to
 * change heroes.
 */
using UnityEngine;

public class PopupUI_SelectPartyAndEvent : Singleton_PrefabUI<PopupUI_SelectPartyAndEvent>
{
	private int iSelectMapIndex;
	private ResEventDungeon.EDifficulty eDungeonLevel = ResEventDungeon.EDifficulty.Normal;
	/// <summary>
	/// Kept apart from the base result, because the window opens with null; the base close
	/// therefore calls nothing, and only Enter calls this.
	/// </summary>
	private ResultDelegate StartResult;
	/// <summary>
	/// Set only by OnClickChangeHero; opening, Close and party switching clear it.
	/// </summary>
	private bool bDeckOption = false;
	private FormationButton[] Formations = new FormationButton[4];
	private UIMonsterListView BossDeckInfo;
	private UILabel LbLevel;

	public bool DeckOption
	{
		get { return bDeckOption; }
	}

	public override void Init()
	{
		Transform root = transform.FindChild("Anchor_Center/Panel_Root");
		for (int i = 0; i < Formations.Length; ++i)
			Formations[i] = root.FindChild("Panel_Left/Formation/Panel/Formation_" + (i + 1)).GetComponent<FormationButton>();
		BossDeckInfo = root.FindChild("Panel_Right/MonsterViewGroup").GetComponent<UIMonsterListView>();
		LbLevel = root.FindChild("Panel_Right/Label_Level").GetComponent<UILabel>();
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClick_Close();
	}

	public ResEventDungeon.EDifficulty GetDungeonLevel()
	{
		return eDungeonLevel;
	}

	public void OpenPopupWindow(int iMapIndex, ResEventDungeon.EDifficulty InLevel, ResultDelegate result)
	{
		iSelectMapIndex = iMapIndex;
		eDungeonLevel = InLevel;
		StartResult = result;
		bDeckOption = false;
		OpenWindow(null);
		LbLevel.text = Localization.Get("Difficulty" + eDungeonLevel.ToString());
		// SetMap gets the map index this opening was given.
		BossDeckInfo.SetMap(iSelectMapIndex);
		int deck = Singleton<AccountInfo>.instance.currentDeckIndex;
		for (int i = 0; i < Formations.Length; ++i)
			Formations[i].SetHeroInfo(Singleton<AccountInfo>.instance.GetHero(deck, i));
	}

	public void OnClick_Party()
	{
		Singleton<AccountInfo>.instance.currentDeckIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		// Reopening with the same map, level and callback redraws the formation for the new deck;
		// it also clears bDeckOption.
		OpenPopupWindow(iSelectMapIndex, eDungeonLevel, StartResult);
	}

	public void OnClick_Enter()
	{
		// An invalid deck shows a message and keeps the popup open.
		if (!Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex).IsValid())
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		// The window closes before the callback runs, so the callback can open other UI.
		CloseWindow(true);
		if (StartResult != null)
			StartResult(true);
	}

	public void OnClickChangeHero()
	{
		bDeckOption = true;
		// Closing with false before switching to the hero screen means the caller does not treat
		// this as entering the dungeon.
		CloseWindow(false);
		GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>().ButtonClick_Hero();
	}

	public void OnClick_Close()
	{
		bDeckOption = false;
		CloseWindow(false);
	}
}
