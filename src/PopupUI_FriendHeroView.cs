/*
 * Shows another player's hero roster in a popup, with a column of hero buttons, a detail view of
 * the chosen hero with its items and medicine use, and for some modes a panel of special buff
 * icons. Callers add heroes with AddHeroInfo and then call OpenWindow. With a lobby controller
 * present, Friends mode hands SetActiveHeroList to the lobby screen stack, while other modes build
 * the list at once. Picking a hero fills the detail view from protocol data already held
 * (Guardian, DoriyanAttack) or from a per-hero server request that ends in AckHeroItemList.
 * bLockClickHero blocks further picks until that work finishes, and a full close clears the
 * roster.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_FriendHeroView : Singleton_PrefabUI<PopupUI_FriendHeroView> 
{
	/// <summary>
	/// Picks where hero details come from: Guardian reads the arena user-info protocol,
	/// DoriyanAttack reads the Doriyan lobby protocol, and Friends and Arena both request items per
	/// hero from the server; only Arena and Guardian show the buff panel.
	/// </summary>
	public enum UIType
	{
		Friends,
		Arena,
		Guardian,
		DoriyanAttack,			// 도리얀 공격.. 이 창을 재활용..
	};
	UIType	uiType = UIType.Friends;

	MainLobbyController MainCtrl = null;
	UILabel LbTopInfoTitle = null;
	
	/// <summary>
	/// Sent as friendSeq in the per-hero item request, so it must be the roster owner's id for
	/// Friends and Arena.
	/// </summary>
	string	FriendUID;
	/// <summary>
	/// Number of leading ListHeroes buttons bound to a hero and shown; loops over the buttons stop
	/// here rather than at ListHeroes.Count.
	/// </summary>
	int		ActiveHeroItem;

	/// <summary>
	/// ListHeroes is the pool of button components under HeroTable; Heros holds the data from
	/// AddHeroInfo, shown in the same order after the optional sort.
	/// </summary>
	List<HeroItem>	ListHeroes = new List<HeroItem>();
	List<HeroInfo>	Heros = new List<HeroInfo>();
	
	UILabel			Label_HeroCount = null;
	UITable			HeroTable = null;

	HeroViewWithItem HeroView = null;
	UILabel			LbUsedMedicineInfo = null;

	UIPanel PnBuffGroup = null;
	UIPanel PnBuffGroupTooltip = null;
	TweenAlpha twBuffGroupTooltipEffect = null;
	UILabel BuffGroupTooltipText = null;
	UILabel BuffGroupTooltipDesc = null;

	UIGlobalBuff[] SpecalBuff = null;

	GameObject SelectedHero = null;
	/// <summary>
	/// Set when a pick starts and cleared once the detail view is filled or the server answers;
	/// while set, every click is ignored.
	/// </summary>
	bool		bLockClickHero = false;					// 히어로 정보 보기를 못함의 상태 처리..

	GameObject GmCollider = null;

	public override void Init() 
	{
		// 카메라 페이드를 담당하는 카메라에 맞추어 변경해 준다.
		UIAnchor[] anchor = gameObject.GetComponentsInChildren<UIAnchor>();
		GameObject kTargetCamera = null;		
		// Prefers the message camera and falls back to the normal UI camera, then parents the
		// popup under it so its layer and anchors follow that camera.
		kTargetCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
		if(kTargetCamera == null)
		{
			kTargetCamera = GameObject.FindGameObjectWithTag("UICamera");
		}
		if(kTargetCamera != null)
		{
			gameObject.transform.parent = kTargetCamera.transform;
			NGUITools.SetLayer(gameObject, kTargetCamera.layer);

			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale	= Vector3.one;

			for (int i = 0; i < anchor.Length; ++i)
			{
				anchor[i].uiCamera = kTargetCamera.GetComponent<Camera>();
			}
		}

		// The title label sits in a TopUserInfoUI object under the same camera; only Friends mode
		// writes to it.
		Transform tRootTab = kTargetCamera.transform.FindChild("TopUserInfoUI");
		if(tRootTab != null)
		{
			LbTopInfoTitle = tRootTab.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();
		}

		GameObject MainLobbyObj = GameObject.Find("MainLobbyController");
		if(MainLobbyObj != null)
			MainCtrl = MainLobbyObj.GetComponent<MainLobbyController>();

		Transform tRootPanel = transform.FindChild("Anchor_Center/PnHeroView");
		Label_HeroCount = tRootPanel.FindChild("HeroList/Label_HeroCount").GetComponent<UILabel>();
		
		HeroTable = tRootPanel.FindChild("HeroList/Panel_HeroTable/HeroTable").GetComponent<UITable>();
		
		HeroView = tRootPanel.FindChild("HeroView").GetComponent<HeroViewWithItem>();
		LbUsedMedicineInfo = HeroView.transform.FindChild("Panel_Center/Label_MendicineInfo").GetComponent<UILabel>();

		GmCollider = transform.FindChild("Anchor_Center/PnHeroView/Collider").gameObject;
		
		PnBuffGroup = tRootPanel.FindChild("PnBuffGroup").GetComponent<UIPanel>();
		SpecalBuff	= PnBuffGroup.cachedTransform.GetComponentsInChildren<UIGlobalBuff>();
		
		GameObject go = GameObject.Find("UIStickerManager");
		if(go != null)
		{
			GlobalBuffController ctrl = go.GetComponent<GlobalBuffController>();
			for(int i=0; i<SpecalBuff.Length; i++)
				SpecalBuff[i].InitUI(ctrl);
		}
		
		// The buff panel and its tooltip start hidden; SetActiveBuffList and the buff click
		// handlers show them.
		PnBuffGroup.cachedGameObject.SetActive(false);
		
		PnBuffGroupTooltip		= tRootPanel.FindChild("PnGlobalBuffToolTip").GetComponent<UIPanel>();
		twBuffGroupTooltipEffect = PnBuffGroupTooltip.cachedTransform.GetComponent<TweenAlpha>();

		BuffGroupTooltipText	= PnBuffGroupTooltip.cachedTransform.FindChild("LbTitle").GetComponent<UILabel>();
		BuffGroupTooltipDesc	= PnBuffGroupTooltip.cachedTransform.FindChild("LbCool").GetComponent<UILabel>();
		
		PnBuffGroupTooltip.cachedGameObject.SetActive(false);
		
		HeroView.InitUI();

		// The popup starts inactive and is shown by SetActiveHeroList or by a completed hero pick.
		gameObject.SetActive(false);
	}
	
	public void OpenWindow(UIType InUIType, string InFriendUID, ResultDelegate InResultDelegate = null)
	{
		UIButton.DisableAll = false;
		
		delegateFunc	= InResultDelegate;

		FriendUID = InFriendUID;
		uiType	= InUIType;

		GmCollider.SetActive(false);
		if(MainCtrl != null)
		{
			if(InUIType == UIType.Friends)
			{
				// The screen changer receives SetActiveHeroList with the FriendVisitHeroView
				// state, so the list is built when it calls back with true and closed when it
				// calls back with false; the close button stays hidden in this mode.
				MainCtrl.screenChanger.PushUItack(SetActiveHeroList, ScreenChanger.ECurrentUIState.FriendVisitHeroView);
				
				transform.FindChild("Anchor_Center/PnHeroView/BtClose").gameObject.SetActive(false);
			}
			else if(InUIType == UIType.DoriyanAttack)
			{
				transform.FindChild("Anchor_Center/PnHeroView/BtClose").gameObject.SetActive(true);
				SetActiveHeroList(true);

				GmCollider.SetActive(true);
				bLockClickHero = false;
			}
			else
			{
				transform.FindChild("Anchor_Center/PnHeroView/BtClose").gameObject.SetActive(true);
				SetActiveHeroList(true);
				// Only Arena and Guardian reach this branch, so only they fill the buff icons from
				// the arena user-info protocol.
				SetActiveBuffList();
				
				GmCollider.SetActive(true);
				bLockClickHero = false;
			}
		}
		else
		{
			// Without a lobby controller, every mode shows the list at once with a close button
			// and no buff panel.
			transform.FindChild("Anchor_Center/PnHeroView/BtClose").gameObject.SetActive(true);
			SetActiveHeroList(true);
		}
	}
	
	public override void OnEnable() {
		// While any FriendVisitHeroView entry is on the screen stack, the base OnEnable is
		// skipped.
		ScreenChanger.SUIState[] uiStates = ScreenChanger.StackFunc.ToArray();
		for (int i = 0; i < uiStates.Length; i++) {
			if (uiStates[i].state == ScreenChanger.ECurrentUIState.FriendVisitHeroView) {
				return;
			}
		}

		base.OnEnable();
	}

	public override void PressBackKey() {
		OnCloseButton();
	}

	public void OnCloseButton() 
	{
		bool versionCtrlPop = true;
		// With a FriendVisitHeroView entry on the stack, only the window closes; the roster,
		// buttons and buff panel are left as they are.
		ScreenChanger.SUIState[] uiStates = ScreenChanger.StackFunc.ToArray();
		for (int i = 0; i < uiStates.Length; i++) {
			if (uiStates[i].state == ScreenChanger.ECurrentUIState.FriendVisitHeroView) {
				versionCtrlPop = false;
				break;
			}
		}

		if (versionCtrlPop == false) {
			CloseWindow();
			return;
		}

		PnBuffGroup.cachedGameObject.SetActive(false);
		GmCollider.SetActive(false);
		// Full close: destroys the hero buttons and empties the data, so the next opening needs
		// fresh AddHeroInfo calls.
		ClearHeroItemInfo();
		Heros.Clear();
		
		CloseWindow();
		
		if(uiType == PopupUI_FriendHeroView.UIType.Guardian)
		{
			// Guardian data came from the arena user-info protocol, so its hero list, item table
			// and user seq are emptied along with the view.
			WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
			if(kProtocol != null)
			{
				kProtocol.heroList.Clear();
				kProtocol.itemDic.Clear();
				kProtocol.getUserSeq = string.Empty;
			}
		}
	}

	/// <summary>
	/// Only appends, with no duplicate check; it must run before OpenWindow because
	/// SetActiveHeroList reads Heros when the list is built.
	/// </summary>
	public void AddHeroInfo(HeroInfo hInfo)
	{
		Heros.Add(hInfo);
	}
	
	void ClearHeroItemInfo()
	{
		// Resets the 3D viewer, then destroys the buttons in use with DestroyImmediate so they are
		// gone before the pool list is emptied; the next PrecacheHeroList creates new buttons.
		Hero3DViewer.instance.ResetHeroView();

		for(int i=0; i<ActiveHeroItem; i++)
		{
			ListHeroes[i].SelectItem(false);
			((HeroItem)ListHeroes[i]).gameObject.SetActive(false);

			GameObject.DestroyImmediate(ListHeroes[i].gameObject);
		}
		
		ListHeroes.Clear();
		ActiveHeroItem = 0;
		SelectedHero = null;
	}
	
	// 지금에서는 개인 히어로를 이미 가지고 있으면 예약할 필요가 없음.
	// 쾌리파서 시간을 줄이자..
	void PrecacheHeroList(int Count)
	{
		// Creates only the shortfall: a Count of 7 with 5 pooled makes 2 buttons, and a Count of 3
		// makes Max(0, -2) = 0.
		int Size = Mathf.Max(0, Count - ListHeroes.Count);
		for(int i=0; i<Size; i++)
		{
			GameObject MainObject = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform Item_Trans = MainObject.transform;
			Item_Trans.parent = HeroTable.transform;
			
			Item_Trans.localPosition = Vector3.zero;
			Item_Trans.localRotation = Quaternion.identity;
			Item_Trans.localScale	 = Vector3.one;
			
			NGUITools.SetLayer(MainObject, HeroTable.gameObject.layer);
			
			// Each button sends its clicks to OnClick_HeroItem on this object and starts hidden
			// and deselected until SetActiveHeroList binds it.
			HeroItem item = MainObject.GetComponent<HeroItem>();
			item.target = gameObject;
			item.FunctionName = "OnClick_HeroItem";
			item.SelectItem(false);
		
			ListHeroes.Add(item);
			MainObject.SetActive(false);
		}
	}

    private void SetActiveHeroList(bool b) {
        if (b == true) {
            gameObject.SetActive(true);
            PrecacheHeroList(Heros.Count);

            if (uiType == UIType.Friends) {
                // Only the Friends roster is sorted, with HeroSortDelegate; other modes keep the
                // order in which heroes were added.
                Heros.Sort(HeroSortDelegate);
            }

            // Resetting SelectedHero here lets the auto-pick below go through even if the first
            // button was selected before.
            ActiveHeroItem = 0;
            SelectedHero = null;

            for (int i = 0; i < Heros.Count; i++) {
                // Stops if the pool is shorter than the data, so ActiveHeroItem never exceeds
                // ListHeroes.Count.
                if (ListHeroes.Count <= i) {
                    break;
                }

                ListHeroes[i].gameObject.SetActive(true);
                ListHeroes[i].SetHeroInfo(Heros[i]);
                ActiveHeroItem++;
            }

            HeroTable.repositionNow = true;

            // Auto-picks the first button so the detail view is filled as soon as the list opens.
            if (ActiveHeroItem > 0) {
                OnClick_HeroItem(ListHeroes[0].gameObject);
            }

            Utility.Game.stringBuilder.Length = 0;
            // The count label shows Heros.Count, the number of heroes supplied, not the number of
            // buttons shown.
            Utility.Game.stringBuilder.AppendFormat("{0}", Heros.Count);
            Label_HeroCount.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;

            if (uiType == UIType.Friends && LbTopInfoTitle != null) {
                LbTopInfoTitle.text = Localization.Get("UIFriendVisitHero");
            }
        } else {
            OnCloseButton();
        }
    }
	
	void SetActiveBuffList()
	{
		WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
		
		PnBuffGroup.cachedGameObject.SetActive(true);

		// Icons match SpecialBuff entries by index; an entry that is null or whose BuffIndex
		// parses to 0 stays hidden, e.g. "0" hides the icon and "12" shows it.
		if(kProtocol.SpecialBuff.Length > 0)
		{
			for(int i=0; i<kProtocol.SpecialBuff.Length; i++)
			{
				SpecalBuff[i].gameObject.SetActive(false);
				if(kProtocol.SpecialBuff[i] != null && int.Parse(kProtocol.SpecialBuff[i].BuffIndex) != 0)
				{
					SpecalBuff[i].gameObject.SetActive(true);
					SpecalBuff[i].SetData(kProtocol.SpecialBuff[i]);
					SpecalBuff[i].bActive = false;
				}
			}
		}
	}
	
	public void OnClick_HeavenBuff()
	{
		PnBuffGroupTooltip.cachedGameObject.SetActive(true);

		WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
		// Rewinding the tween before playing it makes each click replay the fade from the start;
		// this handler always describes icon 0 and OnClick_HellBuff icon 1.
		twBuffGroupTooltipEffect.ResetToBeginning();
		twBuffGroupTooltipEffect.PlayForward();
		BuffGroupTooltipText.text = SpecalBuff[0].BuffRes.BuffName;
		BuffGroupTooltipDesc.text = SpecalBuff[0].BuffRes.BuffDesc;
	}
	
	public void OnClick_HellBuff()
	{
		PnBuffGroupTooltip.cachedGameObject.SetActive(true);

		WebProtocol_ArenaGetUserInfo kProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo)) as WebProtocol_ArenaGetUserInfo;
		twBuffGroupTooltipEffect.ResetToBeginning();
		twBuffGroupTooltipEffect.PlayForward();
		BuffGroupTooltipText.text = SpecalBuff[1].BuffRes.BuffName;
		BuffGroupTooltipDesc.text = SpecalBuff[1].BuffRes.BuffDesc;
	}
	
	// 히어로 인벤 내 아이템을 클릭..
	public void OnClick_HeroItem(GameObject Clicked)
	{
		// Clicks are dropped while a pick is loading, for a null object, or for the button already
		// picked, so clicking the same hero again sends no new request.
		if(bLockClickHero == true)
			return;
		
		HeroInfo Info = null;
		
		if(Clicked == null)
			return;
		
		if(SelectedHero == Clicked)
			return;

		bLockClickHero = true;
		
		SelectedHero = Clicked;
		
		// Highlights only the clicked button among the active ones and takes its HeroInfo; Info
		// stays null if the clicked object is not an active button.
		for(int i=0; i<ActiveHeroItem; i++)
		{
			if(ListHeroes[i].gameObject == Clicked)
			{
				ListHeroes[i].SelectItem(true);
				Info = ListHeroes[i].GetHeroInfo();
			}
			else
			{
				ListHeroes[i].SelectItem(false);
			}
		}
		
		// 이부분은 수호자 대항전 명세서에 암시되어 있음. GuardianUseMendicine.xml
		if(uiType == UIType.Guardian)
		{
			if(Info != null)
			{
				WebProtocol_ArenaGetUserInfo ph_arenaInfo = (WebProtocol_ArenaGetUserInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo));
				// Uses the item table PopupUI_GuardianList fetched before opening this view, so no
				// request is needed here.
				HeroView.SetHeroInfo(Info, ph_arenaInfo.itemDic);
				
				Utility.Game.stringBuilder.Length	= 0;
				// The localized format takes six values: used attack, defense and HP medicine,
				// then the three maximums.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineFriendVisitInfo"), Info.MedicineUseAtk, Info.MedicineUseDef, Info.MedicineUseHp, Info.MaxMedicineUseAtk, Info.MaxMedicineUseDef, Info.MaxMedicineUseHp);
				LbUsedMedicineInfo.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length	= 0;

				// Reactivates the popup in case it was hidden while the detail view was being
				// filled.
				if (base.gameObject.activeSelf == false)
					base.gameObject.SetActive(true);

				bLockClickHero = false;
			}
		}
		else if(uiType == UIType.DoriyanAttack)
		{
			if(Info != null)
			{
				WebProtocol_DroiyanAttackLobbyInfo ph_arenaInfo = (WebProtocol_DroiyanAttackLobbyInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo));
				if(ph_arenaInfo)
					HeroView.SetHeroInfo(Info, ph_arenaInfo.enemyItems);
				
				Utility.Game.stringBuilder.Length	= 0;
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineFriendVisitInfo"), Info.MedicineUseAtk, Info.MedicineUseDef, Info.MedicineUseHp, Info.MaxMedicineUseAtk, Info.MaxMedicineUseDef, Info.MaxMedicineUseHp);
				LbUsedMedicineInfo.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length	= 0;

				if (base.gameObject.activeSelf == false)
					base.gameObject.SetActive(true);

				bLockClickHero = false;
			}
		}
		else
		{
			if(Info != null)
			{
				WebProtocol_FriendVisitViewItem ph_getHeroItem = (WebProtocol_FriendVisitViewItem)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisitViewItem));
				if(ph_getHeroItem != null)
				{
					ph_getHeroItem.friendSeq	= FriendUID;
					ph_getHeroItem.heroInfo		= Info;
					// Success and failure both route to AckHeroItemList, which always releases the
					// click lock.
					ph_getHeroItem.Request(AckHeroItemList, AckHeroItemList);
				}
			}
			else
			{
				// No hero matched and no request was sent, so the lock is released here.
				bLockClickHero = false;
			}
		}
	}
	
	void AckHeroItemList(int iErrorCode)
	{
		// On success the view is filled from the hero and items stored on the protocol object; on
		// any error code it keeps its previous content and only the lock is released.
		if(iErrorCode == 0)
		{
			WebProtocol_FriendVisitViewItem ph_getHeroItem = (WebProtocol_FriendVisitViewItem)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendVisitViewItem));
			HeroView.SetHeroInfo(ph_getHeroItem.heroInfo, ph_getHeroItem.itemDic);
			
			Utility.Game.stringBuilder.Length	= 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MedicineFriendVisitInfo"), ph_getHeroItem.heroInfo.MedicineUseAtk, ph_getHeroItem.heroInfo.MedicineUseDef, ph_getHeroItem.heroInfo.MedicineUseHp,
																							ph_getHeroItem.heroInfo.MaxMedicineUseAtk, ph_getHeroItem.heroInfo.MaxMedicineUseDef, ph_getHeroItem.heroInfo.MaxMedicineUseHp);
			LbUsedMedicineInfo.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length	= 0;

			if (base.gameObject.activeSelf == false)
				base.gameObject.SetActive(true);
		}
		
		bLockClickHero = false;
	}

	int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		// Sort order: heroes without IsOnlyEnchant come first, then higher Grade, Transcend, Level
		// and Enchant, then name ascending; e.g. two grade-5 heroes at levels 10 and 30 put the
		// level-30 hero first.
		if(h1.UID == h2.UID)
			return 0;

		if(h1.IsOnlyEnchant == false && h2.IsOnlyEnchant == true)
			return -1;
		
		if(h1.IsOnlyEnchant == true && h2.IsOnlyEnchant == false)
			return 1;
		
		if(h1.Grade > h2.Grade)
			return -1;
		
		if(h1.Grade < h2.Grade)
			return 1;
		
		if(h1.Transcend > h2.Transcend)
			return -1;
		
		if(h1.Transcend < h2.Transcend)
			return 1;
		
		if(h1.Level > h2.Level)
			return -1;
		
		if(h1.Level < h2.Level)
			return 1;
		
		if(h1.Enchant > h2.Enchant)
			return -1;
		
		if(h1.Enchant < h2.Enchant)
			return 1;
		
		// Names are resolved with each hero's own Transcend value, so the name compared is the one
		// matching its transcend stage.
		ResCreature Res1 = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature Res2 = ResouceManager.instance.GetRes(h2.ResID);
		
		return string.Compare(Res1.GetHeroName(h1.Transcend), Res2.GetHeroName(h2.Transcend));
	}
};
