/*
 * Runs a lobby popup where the player picks one of four parties and up to three extra heroes
 * before entering a heaven/hell tower-attack or time-attack mode. Init binds the widgets once and
 * hides the popup. OpenPopupWindow fills the mode texts through SetData, clears the picks and
 * selects the current deck tab. Selecting a tab redraws the formation, rebuilds the sorted hero
 * list and auto-picks heroes into the three SelectedHeros slots. OnClick_Hero keeps those slots
 * free of heroes that share a GroudID, and NotifyUpdateHero redraws each list element's highlight
 * from the slots whenever the draggable panel binds an element to a list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PopupUI_SelectPartyAndHeros : Singleton_PrefabUI<PopupUI_SelectPartyAndHeros> {
	MainLobbyController MainCtrl = null;

	GameObject ParentUI = null;
	GameObject Panel_Root = null;
	GameObject Panel_Left = null;
	GameObject Panel_Right = null;
	GameObject BottomTip = null;

	ResSCModeInfo.ESCModeType eModeType;

	int iSelectMapIndex = 0;

	private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Backs DeckOption: OnClickChangeItem and OnClickChangeHero set it to true just before
	/// closing, and OpenPopupWindow and OnClick_Close set it back to false.
	/// </summary>
	bool bDeckOption = false;

	/// <summary>
	/// Four party tabs and four formation slots, matched by index to deck indices 0 to 3 and to the
	/// OnClick_Party1..4 handlers.
	/// </summary>
	private UIButton[] PartyTabs = new UIButton[4];
	private FormationButton[] Formations = new FormationButton[4];

	private UIButton_Tab ButtonTabs = null;
	private int SelTabIdx = 0;

	private UISprite SPCostType = null;
	private UILabel LbKey = null;
	private UILabel LbEnter = null;

	private int NeedKey = 0;

	private UIDraggablePanelEx Panel_HeroList = null;
	private UIGrid HeroGrid = null;
	public string SelectedHeroUID = "";

	private GameObject BtHeroInfo = null;

	/// <summary>
	/// One synergy effect object per formation slot, switched by UpdateFormation.
	/// </summary>
	GameObject[] HeroDeckEffect = new GameObject[4];

	/// <summary>
	/// Heroes currently offered in the list, filtered and sorted by UpdateMyUnitList; the draggable
	/// panel indexes into this list.
	/// </summary>
	List<HeroInfo> HeroList = new List<HeroInfo>();

	/// <summary>
	/// Three pick slots holding hero UIDs; an empty string marks a free slot. OnClick_Hero keeps
	/// them to distinct GroudIDs.
	/// </summary>
	public string[] SelectedHeros = new string[3];

	private GameObject Panel_ViewReward = null;
	private UILabel LBBottomTip = null;

	private UILabel LBBattleTip01 = null;
	private UILabel LBBattleTip02 = null;
	private UISprite SPRewadIcon = null;
	private UILabel LBReward = null;
	private UILabel LBHeroTitleItem = null;

	private UILabel LBPartyTitle = null;

	int CampLevel = 0;
	/// <summary>
	/// Last tab shown by SelectedPartyTab; -1 means none, so the next call always redraws.
	/// </summary>
	int PrevTabIndex = -1;

	public bool DeckOption {
		get { return bDeckOption; }
	}

	/// <summary>
	/// Attaches the popup under the UI camera with a reset local transform, then caches every
	/// widget by fixed child paths, so renaming a child in the prefab breaks this lookup. The popup
	/// ends inactive until OpenPopupWindow shows it.
	/// </summary>
	public override void Init() {
		GameObject UiCamera = GameObject.FindGameObjectWithTag("UICamera");
		this.gameObject.transform.parent = UiCamera.transform;
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localScale = Vector3.one;

		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		Panel_Root = this.gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		Panel_Left = Panel_Root.transform.FindChild("Panel_Left").gameObject;
		Panel_Right = Panel_Root.transform.FindChild("Panel_Right").gameObject;

		LbKey = Panel_Right.transform.FindChild("Button_Enter/LbKey").GetComponent<UILabel>();
		LbEnter = Panel_Right.transform.FindChild("Button_Enter/Label").GetComponent<UILabel>();
		SPCostType = Panel_Right.transform.FindChild("Button_Enter/SP_CostType").GetComponent<UISprite>();

		LBPartyTitle = Panel_Left.transform.FindChild("Label_PartyTitle").GetComponent<UILabel>();
		BottomTip = Panel_Left.transform.FindChild("BottomTip").gameObject;
		LBBottomTip = BottomTip.transform.FindChild("Label").GetComponent<UILabel>();

		LBBattleTip01 = Panel_Right.transform.FindChild("LB_BattleTip01").GetComponent<UILabel>();
		LBBattleTip02 = Panel_Right.transform.FindChild("LB_BattleTip02").GetComponent<UILabel>();

		Panel_HeroList = Panel_Right.transform.FindChild("Panel_HeroList").GetComponent<UIDraggablePanelEx>();
		HeroGrid = Panel_HeroList.transform.FindChild("Grid").GetComponent<UIGrid>();

		Panel_ViewReward = Panel_Right.transform.FindChild("Panel_ViewReward").gameObject;
		SPRewadIcon = Panel_ViewReward.transform.FindChild("SP_RewadIcon").GetComponent<UISprite>();
		LBReward = Panel_ViewReward.transform.FindChild("LB_Reward").GetComponent<UILabel>();
		LBHeroTitleItem = Panel_ViewReward.transform.FindChild("LB_HeroTitleItem").GetComponent<UILabel>();

		for (int i = 0; i < Formations.Length; ++i) {
			Formations[i] = Panel_Left.transform.FindChild("Formation/Panel/Formation_" + (i + 1)).gameObject.GetComponent<FormationButton>();
			HeroDeckEffect[i] = Formations[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		}
		for (int i = 0; i < PartyTabs.Length; ++i) {
			// The shared Utility.Game.stringBuilder is emptied before each path is built and again
			// after the loop, so no later user starts with leftover text.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("PartyTabs/Button_Party{0}", (i + 1));
			PartyTabs[i] = Panel_Left.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject.GetComponent<UIButton>();
		}
		Utility.Game.stringBuilder.Length = 0;

		ButtonTabs = Panel_Right.transform.FindChild("ButtonTabs").GetComponent<UIButton_Tab>();
		ButtonTabs.Init(0, false);

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the mode, map index, camp level and result delegate before SetData, because SetData
	/// and SetDataTowerAttack read CampLevel for titles and map lists.
	/// </summary>
	public void OpenPopupWindow(ResSCModeInfo.ESCModeType modeType, int iMapIndex, int camplevel, ResultDelegate rd) {
		iSelectMapIndex = iMapIndex;
		bDeckOption = false;
		eModeType = modeType;
		this.delegateFunc = rd;
		CampLevel = camplevel;

		SetData(modeType);

		sb.Length = 0;
        SelectedHeroUID = "";
	    for(int i = 0; i < SelectedHeros.Length; ++i) {
		    SelectedHeros[i] = "";
	    }

		// Resetting to -1 makes SelectedPartyTab redraw even when the current deck index matches
		// the tab shown the last time the popup was open.
		PrevTabIndex = -1;

		SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);

		ButtonTabs.ResetTab(0);

		SCModeSpawnRule.ClearData();

		if(this.gameObject.activeSelf == false)
			this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Auto-picks heroes in HeroList order, which is the sorted order, clicking each one that has
	/// an element under the grid and is not yet picked. It stops once three slots are filled.
	/// Because OnClick_Hero releases picks that share a GroudID, a later hero can replace an
	/// earlier one of the same group.
	/// </summary>
	public void AutoClick_SelectHero() {
		for (int i = 0; i < HeroList.Count; ++i) {
			for (int j = 0; j < HeroGrid.transform.childCount; ++j) {
				int count = 0;
				for(int k = 0; k < SelectedHeros.Length; ++k) {
					if (string.IsNullOrEmpty(SelectedHeros[k]) != true)
						++count;
				}

				if (count > 2)
					return;

				HeroElement_Select helem = HeroGrid.transform.GetChild(j).gameObject.GetComponent<HeroElement_Select>();

				if (HeroList[i].UID == helem.UID && Array.IndexOf(SelectedHeros, helem.UID) < 0) {
					OnClick_Hero(helem.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Fills the bottom tip, the party title and the reward title for the mode, then hands off to
	/// the time-attack or tower-attack setup. For a tower mode with CampLevel 5 the title is the
	/// localized hero title followed by "LV5"; time-attack modes use the plain heaven or hell name.
	/// </summary>
	public void SetData(ResSCModeInfo.ESCModeType modeType)
	{

		string sTitle = string.Empty;
		int amount = 0;
		string heaven_name = Localization.Get("SCModeHeaven");
		string hell_name = Localization.Get("SCModeHell");

		sb.Length = 0;
		switch (modeType) {
		case ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack:
			sb.AppendFormat( Localization.Get("SCModeNotice01"), Localization.Get("SCModeHeavenAttack") );
			break;
		case ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack:
			sb.AppendFormat(Localization.Get("SCModeNotice02"), Localization.Get("SCModeHellAttack"));
			break;
		case ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack:
			sb.AppendFormat(Localization.Get("SCModeNotice01"), heaven_name);
			break;
		case ResSCModeInfo.ESCModeType.ESCMode_HellTimeAttack:
			sb.AppendFormat(Localization.Get("SCModeNotice02"), hell_name);
			break;
		}
		LBBottomTip.text = sb.ToString();
		sb.Length = 0;

		switch (modeType) {
		case ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack:
			sb.Append(Localization.Get("SCModeHeroTitle01"));
			sb.Append("LV");
			sb.Append(CampLevel.ToString());
			sTitle = sb.ToString();
			sb.Length = 0;

			sb.AppendFormat(Localization.Get("SCModeTowerMapTitle"), Localization.Get("SCModeHeroTitle01"), CampLevel.ToString());
			LBHeroTitleItem.text = sb.ToString();
			sb.Length = 0;
			break;

		case ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack:
			sb.Append(Localization.Get("SCModeHeroTitle02"));
			sb.Append("LV");
			sb.Append(CampLevel.ToString());
			sTitle = sb.ToString();
			sb.Length = 0;

			sb.AppendFormat(Localization.Get("SCModeTowerMapTitle"), Localization.Get("SCModeHeroTitle02"), CampLevel.ToString());
			LBHeroTitleItem.text = sb.ToString();
			sb.Length = 0;
			break;
		case ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack:
			sTitle = heaven_name;
			break;
		case ResSCModeInfo.ESCModeType.ESCMode_HellTimeAttack:
			sTitle = hell_name;
			break;
		};
		LBPartyTitle.text = sTitle;

		// Cleared here because SetDataTimeAttack appends to sb without clearing it first.
		sb.Length = 0;

		switch (modeType) {
			case ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack:
			case ResSCModeInfo.ESCModeType.ESCMode_HellTimeAttack:
				SetDataTimeAttack();
				break;
			// Any mode other than the two time-attack modes takes the tower-attack setup.
			default:
				SetDataTowerAttack();
				break;
		}
	}

	/// <summary>
	/// Hides the cost tabs and icon, shows the second battle tip and displays remaining/maximum
	/// keys. A negative key count is shown as 0, so -1 keys with a maximum of 5 reads "0/5".
	/// </summary>
	public void SetDataTimeAttack() {
		sb.AppendFormat(Localization.Get("SCModeNotice04"), 20, 1);
		ButtonTabs.gameObject.SetActive(false);
		SPCostType.gameObject.SetActive(false);


		LBBattleTip02.text = sb.ToString();
		LBBattleTip01.gameObject.SetActive(false);
		LBBattleTip02.gameObject.SetActive(true);
		LbEnter.text = Localization.Get("DoEnter");

		int key_count = (int)Mathf.Max(0, Singleton<AccountInfo>.instance.Account.TimeAttackGameKey );
		int key_max_count = (int)Singleton<AccountInfo>.instance.Account.TimeAttackMaxGameCount;

		LbKey.text = key_count.ToString() + "/" + key_max_count.ToString();
	}

	/// <summary>
	/// Shows the tower-attack cost and reward using the registered WebProtocol_TowerAttack; if that
	/// protocol is absent, only the visibility and enter label change.
	/// </summary>
	public void SetDataTowerAttack() {
		ButtonTabs.gameObject.SetActive(true);
		SPCostType.gameObject.SetActive(true);
		LBBattleTip01.gameObject.SetActive(true);
		LBBattleTip02.gameObject.SetActive(false);
		LbEnter.text = Localization.Get("BattleEnter");
		WebProtocol_TowerAttack protocol = (WebProtocol_TowerAttack)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerAttack));
		if (null != protocol) {
			int FeeID = (int)protocol.FeeIndex;
			ItemRes res = ResouceManager.instance.GetResItem(FeeID);
			if (res != null) {
				// The entry fee is shown as a negative amount. The icon is cleared first so that
				// item types other than Crystal and Gold show no sprite.
				LbKey.text = "-" + res.Amount.ToString();
				SPCostType.spriteName = string.Empty;
				switch (res.ItemType) {
				case ItemRes.EItemType.Crystal:
					SPCostType.spriteName = "MenuJewel";
					break;
				case ItemRes.EItemType.Gold:
					SPCostType.spriteName = "MenuGold";
					break;
				}
			}

			// Walks every map of the protocol's camp at CampLevel. Each map with an area-3 item
			// group writes its first lottery item into protocol.RewardIndex and into the reward
			// icon and label, so the last such map in the list decides what is shown.
			var maplist = ResouceManager.instance.GetTowerAttackMapList(protocol.CampType, CampLevel);
			int nTotalReward = 0;
			for(int i = 0; i < maplist.Count; ++i) {
				var ResMapData = ResouceManager.instance.GetResMap(maplist[i]);
				if (ResMapData != null) {
					if (ResMapData.Area3ItemGroup > 0) {
						var lottery_list = ResouceManager.instance.GetLotteryListOfBox(ResMapData.Area3ItemGroup);
						ItemRes itemRes = null;
						if (lottery_list.Count > 0) {
							itemRes = ResouceManager.instance.GetResItem(lottery_list[0]);
						}

						if (itemRes != null) {
							protocol.RewardIndex = itemRes.ItemID;
							string rewardName = string.Empty;
							string SpriteName = string.Empty;

							switch (itemRes.ItemType) {
							case ItemRes.EItemType.Crystal:
								rewardName = Localization.Get("Crystal");
								SpriteName = "MenuJewel";
								break;
							case ItemRes.EItemType.Gold:
								rewardName = Localization.Get("Gold");
								SpriteName = "MenuGold";
								break;
							}

							SPRewadIcon.spriteName = SpriteName;
							LBReward.text = "+" + itemRes.Amount.ToString();
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Scrolls the hero list back to its start before the base close, so the next opening begins at
	/// the top.
	/// </summary>
	public override void CloseWindow(bool bConfirm = true) {
		Panel_HeroList.ResetPosition();
		base.CloseWindow(bConfirm);
	}

	/// <summary>
	/// Entering needs a valid current deck; otherwise a confirm message box is shown and the popup
	/// stays open.
	/// </summary>
	public void OnClick_Enter() {
		DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo( Singleton<AccountInfo>.instance.currentDeckIndex );
		if ( deck.IsValid() == false )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		CloseWindow();
	}

	public void OnClick_Close() {
		CloseWindow(false);
		bDeckOption = false;
	}

	/// <summary>
	/// Opens the lobby item screen and closes without confirming. bDeckOption is set first so it is
	/// already true while the popup closes.
	/// </summary>
	public void OnClickChangeItem() {
		if (null != MainCtrl) {
			MainCtrl.OnClickItemMng();
			bDeckOption = true;
			CloseWindow(false);
		}
	}
	
	public void OnClickChangeHero() {
		if (null != MainCtrl) {
			MainCtrl.ButtonClick_Hero();
			bDeckOption = true;
			CloseWindow(false);
		}
	}

	/// <summary>
	/// Makes the deck at Index current in AccountInfo, then redraws the formation and tab sprites.
	/// It drops every hero pick and rebuilds the list, because the heroes on offer depend on the
	/// deck. Calling it again with the tab already shown does nothing.
	/// </summary>
	private void SelectedPartyTab(int Index) {
		if(PrevTabIndex == Index) return;

		Singleton<AccountInfo>.instance.currentDeckIndex = Index;

		UpdateFormation();

		for (int i = 0; i < PartyTabs.Length; i++) {
			if(i == Index)
				PartyTabs[i].normalSprite = "HeroTabOn";
			else
				PartyTabs[i].normalSprite = "HeroTabOff";
		}

		ClearSetSelectedMyUnit();
		UpdateMyUnitList();

		PrevTabIndex = Index;
	}

	public void OnClick_Party1() {
		SelectedPartyTab(0);
	}

	public void OnClick_Party2() {
		SelectedPartyTab(1);
	}

	public void OnClick_Party3() {
		SelectedPartyTab(2);
	}

	public void OnClick_Party4() {
		SelectedPartyTab(3);
	}

	/// <summary>
	/// Gives a penalty only to immortal-warrior heroes whose camp matches the mode's side. A
	/// Heaven-camp hero is penalized in HeavenTowerAttack but not in HellTimeAttack, and a
	/// Hell-camp hero is the reverse. A null hero or missing resource gives false.
	/// </summary>
	public bool IsPenalty(HeroInfo hInfo) {
		bool isPenalty = false;
		if(hInfo != null && hInfo.IsImmortalWarrior) {
			var res = ResouceManager.instance.GetRes(hInfo.ResID);
			if(res != null) {
				switch (res.CampType) {
					case ResCreature.eCampType.Camp_Heaven:
						if (eModeType != ResSCModeInfo.ESCModeType.ESCMode_HellTowerAttack && eModeType != ResSCModeInfo.ESCModeType.ESCMode_HellTimeAttack)
							isPenalty = true;
						break;
					case ResCreature.eCampType.Camp_Hell:
						if (eModeType != ResSCModeInfo.ESCModeType.ESCMode_HeavenTowerAttack && eModeType != ResSCModeInfo.ESCModeType.ESCMode_HeavenTimeAttack)
							isPenalty = true;
						break;
				}
			}
		}

		return isPenalty;
	}

	/// <summary>
	/// Party synergy is recomputed first so that GetHeroPartySynergy reads current values for the
	/// four slots. A slot's effect is switched off only when it is active.
	/// </summary>
	private void UpdateFormation() {
		Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex);

		for (int i = 0; i < 4; ++i) {
			HeroInfo heroInfo = Singleton<AccountInfo>.instance.GetHero( Singleton<AccountInfo>.instance.currentDeckIndex, i );
			Formations[i].SetHeroInfo( heroInfo );
			Formations[i].SetHeroPenaltyInfo(IsPenalty(heroInfo));

			if( Singleton<AccountInfo>.instance.GetHeroPartySynergy( Singleton<AccountInfo>.instance.currentDeckIndex, i ) )
			{
				HeroDeckEffect[i].SetActive(true);
			}
			else if(HeroDeckEffect[i].activeSelf == true)
			{
				HeroDeckEffect[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides enchant-only heroes, heroes without a creature resource, and any hero whose GroudID
	/// matches a hero already in the current deck; empty deck slots are skipped.
	/// </summary>
	bool IsShowHeroList(HeroInfo hInfo) {
		if (hInfo.IsOnlyEnchant == true)
			return false;

		DeckInfo sel_deck = Singleton<AccountInfo>.instance.GetCurrentDeckInfo();

		var hRes = ResouceManager.instance.GetRes(hInfo.ResID);
		ResCreature res_hero = null;
		if (hRes == null)
			return false;

		int index = hRes.Index;
		int ground_id = hRes.GroudID;

		for(int i = 0; i < sel_deck.Length; ++i) {
			string uid = sel_deck.GetSlot(i);

			if (string.IsNullOrEmpty(uid))
				continue;

			HeroInfo res_info = Singleton<AccountInfo>.instance.GetHero(uid);

			if (res_info != null)
				res_hero = ResouceManager.instance.GetRes(res_info.ResID);

			if (res_hero == null)
				continue;

			if (res_hero.GroudID == ground_id)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Offers each owned hero that is not enchant-only, not in the current deck and passes
	/// IsShowHeroList. It switches back to the list view, and only when the list is non-empty sorts
	/// it and reinitializes the panel. The auto-pick then runs against the rebuilt list.
	/// </summary>
	private void UpdateMyUnitList() {
		HeroList.Clear();

		foreach (KeyValuePair<string, HeroInfo> imgPair in Singleton<AccountInfo>.instance.heroes) {
			if (imgPair.Value.IsOnlyEnchant)
				continue;

			if (Singleton<AccountInfo>.instance.IsExistHeroInDeckEx( Singleton<AccountInfo>.instance.currentDeckIndex, imgPair.Value.UID ) != -1)
				continue;

			if(IsShowHeroList(imgPair.Value) == true)
				HeroList.Add(imgPair.Value);
		}

		Panel_ViewReward.gameObject.SetActive(false);
		Panel_HeroList.gameObject.SetActive(true);

		if (HeroList.Count > 0) {
			HeroList.Sort( new Comparison<HeroInfo>(HeroSortDelegate) );

			Panel_HeroList.DisableSpring();
			Panel_HeroList.Init(HeroList.Count, new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateHero), new UIDraggablePanelEx.deleNotifyCreateItem( NotifyCreateHero ), null);

			Panel_HeroList.ResetPosition();
		}

		AutoClick_SelectHero();
	}

	public void UpdateViewReward() {
		Panel_HeroList.ResetPosition();
		Panel_HeroList.gameObject.SetActive(false);
		Panel_ViewReward.gameObject.SetActive(true);
	}


	/// <summary>
	/// Sorts higher grade first, then higher transcend, level and enchant, and breaks ties by hero
	/// name ascending. A grade-5 hero comes before a grade-4 one whatever its level, and two heroes
	/// equal on all four stats are ordered by name.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2) {
		if (h1.UID == h2.UID) return 0;

		if (h1.Grade > h2.Grade)	return -1;
		else if (h1.Grade < h2.Grade)	return 1;

		if (h1.Transcend > h2.Transcend)	return -1;
		else if (h1.Transcend < h2.Transcend)	return 1;

		if (h1.Level > h2.Level)	return -1;
		else if (h1.Level < h2.Level) return 1;

		if(h1.Enchant > h2.Enchant)	return -1;
		else if (h1.Enchant < h2.Enchant) return 1;

		ResCreature ru1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature ru2 = ResouceManager.instance.GetRes(h2.ResID);
		
		return string.Compare(ru1.GetHeroName(h1.Transcend), ru2.GetHeroName(h2.Transcend));
	}

	void NotifyCreateHero(UIListItem item) {
		HeroElement_Select helem = item.Target.GetComponent<HeroElement_Select>();
		if (helem != null) {
			helem.ParentUI = this.gameObject;
		}
	}

	/// <summary>
	/// Binds the element to HeroList[index] and sets its highlight from the pick slots. The
	/// highlight follows the hero UID, not the element, so it stays correct after the panel rebinds
	/// elements while scrolling.
	/// </summary>
	void NotifyUpdateHero(UIListItem item, int index) {
		HeroElement_Select helem = item.Target.GetComponent<HeroElement_Select>();

		if(helem != null) {
			helem.SetHeroInfo(HeroList[index]);
			helem.SetHeroPenaltyInfo(IsPenalty(HeroList[index]));
			bool is_selected = false;
			for(int i = 0; i < SelectedHeros.Length; ++i) {
				if (string.IsNullOrEmpty(SelectedHeros[i]) == false && string.Equals(helem.UID, SelectedHeros[i])) {
					is_selected = true;
					break;
				}
			}
			if(is_selected)
				helem.SelectFriend(true);
			else
				helem.SelectFriend(false);
		}

	}

	/// <summary>
	/// Toggles SelectedHeroUID: clicking the same UID again clears it and hides the hero info
	/// button, and any other UID replaces it.
	/// </summary>
	void SetSelectedMyUnit(GameObject Selected) {
		string uid = Selected.GetComponent<HeroElement_Select>().UID;

		if(SelectedHeroUID == uid) {
			SelectedHeroUID = "";
			BtHeroInfo.SetActive(false);
		}
		else {
			SelectedHeroUID = uid;
			BtHeroInfo.SetActive(true);
		}
	}

	/// <summary>
	/// Empties all three pick slots and removes the highlight from every grid element.
	/// </summary>
	void ClearSetSelectedMyUnit() {
		for(int i = 0; i < SelectedHeros.Length; ++i) {
			SelectedHeros[i] = "";
		}

		for (int i = 0; i < HeroGrid.transform.childCount; ++i) {
			HeroElement_Select helem = HeroGrid.transform.GetChild(i).GetComponent<HeroElement_Select>();
			if (helem.gameObject == null)
				continue;

			helem.SelectFriend(false);
		}
	}

	/// <summary>
	/// Tab 0 rebuilds the hero list, which reruns the auto-pick on top of the current picks, and
	/// tab 1 shows the reward view. Any other index is only stored.
	/// </summary>
	public void OnClickTab(int TabIdx, int OldTabIdx)
	{
		SelTabIdx = TabIdx;
		switch (TabIdx)
		{
		case 0:
			UpdateMyUnitList();
			break;
		case 1:
			UpdateViewReward();
			break;
		}
	}

    /// <summary>
    /// Removes the highlight from the first grid element whose UID matches. It does not touch
    /// SelectedHeros; the caller clears the slot.
    /// </summary>
    public void ReleaseHero(string uid) {
	    for(int i = 0; i < HeroGrid.transform.childCount; ++i) {
		    HeroElement_Select nHeroInfo = HeroGrid.transform.GetChild(i).GetComponent<HeroElement_Select>();

		    for (int j = 0; j < SelectedHeros.Length; ++j ) {
		        if (string.Equals(nHeroInfo.UID, uid)) {
		            nHeroInfo.SelectFriend(false);
		            return;
		        }
		    }
	    }
    }

	/// <summary>
	/// Runs in four steps. First it releases any other pick that shares the clicked hero's GroudID.
	/// Then it deselects the hero if it is already picked, or else puts it in the first free slot.
	/// When all three slots are full, it drops the oldest pick and redraws the highlights.
	/// </summary>
	public void OnClick_Hero(GameObject Clicked) {
		if (null == Clicked)
			return;
		
		HeroElement_Select helem = Clicked.GetComponent<HeroElement_Select>();

		if (null == helem)
			return;

		for(int i = 0; i < SelectedHeros.Length; ++i) {
			if (string.IsNullOrEmpty(SelectedHeros[i]))
				continue;

			if (string.Equals(SelectedHeros[i], helem.UID))
				continue;

			var infoFirst = Singleton<AccountInfo>.instance.GetHero(SelectedHeros[i]);
			var resFirst = ResouceManager.instance.GetRes(infoFirst.ResID);
			if (resFirst == null)
				continue;

			HeroInfo infoSecond = Singleton<AccountInfo>.instance.GetHero( helem.UID );
			ResCreature resSecond = ResouceManager.instance.GetRes(infoSecond.ResID);
			if (resSecond == null)
				continue;

			if(resFirst.GroudID == resSecond.GroudID) {
			    ReleaseHero(SelectedHeros[i]);
				SelectedHeros[i] = "";
			}
		}

		for(int i = 0; i < SelectedHeros.Length; ++i) {
			// Is It selected ?
			if (string.IsNullOrEmpty(SelectedHeros[i]) == false && string.Equals(helem.UID, SelectedHeros[i])) {
				// yess, Remove it
				SelectedHeros[i] = "";
				helem.SelectFriend(false);
				return;
			}
		}

		for (int i = 0; i < SelectedHeros.Length; ++i) {
			if (string.IsNullOrEmpty(SelectedHeros[i])) {
				SelectedHeros[i] = helem.UID;
				helem.SelectFriend(true);
				return;
			}
		}

		// With [A, B, C] picked, clicking D shifts the slots to [B, C, D]. A loses its highlight
		// in the loop below, which redraws every active grid element.
		SelectedHeros[0] = SelectedHeros[1];
		SelectedHeros[1] = SelectedHeros[2];
		SelectedHeros[2] = helem.UID;

        for(int i = 0; i < HeroGrid.transform.childCount; ++i) {
			HeroElement_Select nHeroInfo = HeroGrid.transform.GetChild(i).GetComponent<HeroElement_Select>();
			if (nHeroInfo.gameObject.activeSelf == false)
				continue;

			bool isSelected = false;
			for (int j = 0; j < SelectedHeros.Length; ++j) {
				if(string.Equals(SelectedHeros[j], nHeroInfo.UID)) {
					nHeroInfo.SelectFriend(true);
					isSelected = true; 
					break;
				}
			}

			if(!isSelected) nHeroInfo.SelectFriend(false);
		}
        return;
	}
}
