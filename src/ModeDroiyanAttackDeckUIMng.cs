/*
 * Runs the deck screen for a five-slot attack party, switching between a hero inventory page and a
 * formation list page. Awake caches scene children, wires the slot buttons into a
 * DroiyanFormationCtrl and hides the screen. OpenUI drops missing or dead heroes from the deck and
 * fills the slots. Most slot actions go to the controller after passing it the current page type.
 * A formation is previewed first and saved only after a confirm popup. Entering a battle resolves
 * a stage from the lobby protocol, prepares the scene and sends a battle start request.
 */
using UnityEngine;
using System;
using System.Text;

public class ModeDroiyanAttackDeckUIMng : MainUIParent
{
	public enum EPageType
	{
		EPT_None = 0,
		EPT_Inventory,
		EPT_Formation,
	}

	/// <summary>
	/// Starts as EPT_None and stays there until OpenUI sets it to the inventory page.
	/// </summary>
	EPageType				ePageType = EPageType.EPT_None;
	
	bool					bInitUI;
	GameObject				cachedGameObject;
	UILabel					LbButtonShow;
	StringBuilder			sb = new StringBuilder();
	HeroInfo 				SelectedHeroInfo = null;
	
	public UIDroiyanPartyButton[] DroiyanParty = new UIDroiyanPartyButton[5];
	DroiyanFormationCtrl	arenaFormationCtrl = new DroiyanFormationCtrl();

	GameObject				PNPartyFormationList;
	DroiyanAttackDeckMng	RootDeckMng;
	
	GameObject				ParentUI = null;
	
	ArenaFormationTable.EFormationType	SelFormType;
	ArenaFormationTable.EFormationType	QSelFormType;
	GameObject				FormationTables = null;
	GameObject				PartyPanel = null;
	
	/// <summary>
	/// Local origin and per-cell spacing for the party slots; UpdateFormation overwrites BasePos
	/// and yPer, while xPer stays 66. For example, cell (1,2) in a Normal layout lands at x = -23 +
	/// 66*1 = 43 and y = 143 - 84*2 = -25.
	/// </summary>
	Vector2					BasePos = new Vector2(-85, 140);
	float					xPer = 66f;
	float					yPer = -84f;
	
	UIButton 				BTChangeView = null;
	UILabel  				LBChangeView = null;
	
	/// <summary>
	/// Makes InitFormationItems do its work only once.
	/// </summary>
	bool					bInitFormation = false;

	void Awake()
	{
		bInitUI = false;
		SelectedHeroInfo = null;

		// Every lookup uses a fixed hierarchy path, so a renamed child fails here with a null
		// reference.
		RootDeckMng = transform.FindChild("Anchor_Center/ModeHeroRootPanel/RootDeckMng").GetComponent<DroiyanAttackDeckMng>();
		RootDeckMng.InitUI(gameObject);

		PartyPanel = transform.FindChild("Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel").gameObject;
		arenaFormationCtrl.RootDeckMng = RootDeckMng;
		// The {0:D2} format gives the slot names ArenaParty00 to ArenaParty04.
		for(int i = 0; i < 5; i++)
		{
			// The shared builder is cleared before each reuse, because other code also writes to
			// it.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("ArenaParty{0:D2}", i);
			arenaFormationCtrl.DroiyanParty[i] = PartyPanel.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UIDroiyanPartyButton>();
		}
		arenaFormationCtrl.Init(gameObject);

		Utility.Game.stringBuilder.Length = 0;
		BTChangeView = transform.FindChild("Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/BtChangeView").GetComponent<UIButton>();
		LBChangeView = BTChangeView.transform.FindChild("Label").GetComponent<UILabel>();

		PNPartyFormationList = transform.FindChild("Anchor_Center/ModeHeroRootPanel/PN_PartyFormationList").gameObject;
		FormationTables = transform.FindChild("Anchor_Center/ModeHeroRootPanel/PN_PartyFormationList/Table").gameObject;

		cachedGameObject = gameObject;
		DroiyanAttackGameRuleInfo.InitData();

		bInitFormation = false;
		// bInitUI is set before the object is deactivated, so later OpenUI calls are not ignored.
		bInitUI = true;
		gameObject.SetActive(false);
	}
	
	void Start (){}
	
	void Update ()
	{
	}
	
	void OnEnable()
	{
		if(!bInitUI)	return;
	}

	public void OpenUI()
	{
		if(!bInitUI)	return;

		InitFormationItems();

		// The first pass removes from the deck any hero that the account no longer has or that is
		// dead.
		for(int iTemp = 0; iTemp < 5; ++iTemp)
		{		
			string HeroUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(iTemp);
			HeroInfo HInfo = Singleton<AccountInfo>.instance.GetHero(HeroUID);
			bool HaveHero = HInfo != null ? true : false;
			bool IsDiedHero = DroiyanAttackGameRuleInfo.IsDiedHero(HeroUID);
			HaveHero = HaveHero && !IsDiedHero;
			if(HaveHero == false)
			{
				DroiyanAttackGameRuleInfo.DeleteHeroInDeck(HeroUID);
			}
		}

		// ePageType is set first so that the DeActiveArrow call inside SetPageType passes the
		// inventory page to the controller rather than EPT_None.
		ePageType = EPageType.EPT_Inventory;
		SetPageType(EPageType.EPT_Inventory);
		// The second pass reads the deck again after the deletions.
		for(int iTemp = 0; iTemp < 5; iTemp++)
		{		
			string HeroUID = DroiyanAttackGameRuleInfo.GetHeroUIDInDeck(iTemp);
			bool IsDiedHero = DroiyanAttackGameRuleInfo.IsDiedHero(HeroUID);
			// A dead hero becomes null here, so its slot is shown empty; live heroes are looked up
			// through RootDeckMng.
			HeroInfo HInfo = IsDiedHero == false ? RootDeckMng.GetHero(HeroUID) : null;
			
			arenaFormationCtrl.DroiyanParty[iTemp].SetHeroData(HInfo, EPageType.EPT_Inventory == ePageType);
		}
		
		LBChangeView.text = Localization.Get("PartyFormation");
	}

	public void InitFormationItems()
	{
		if(bInitFormation)	return;
		
		// The list is activated because Unity does not deliver SendMessage to inactive objects.
		// OpenUI's switch to the inventory page hides the list again.
		if(PNPartyFormationList.activeSelf == false) PNPartyFormationList.SetActive(true);
		for(int i = 0; i < FormationTables.transform.childCount; i++)
		{
			// Each table child gets InitUI with this screen's object, then its own index. That
			// index is later compared with the formation enum value.
			FormationTables.transform.GetChild(i).SendMessage("InitUI", gameObject);
			FormationTables.transform.GetChild(i).SendMessage("SetData", i);
		}

		bInitFormation = true;
	}

	void UpdateFormation(ArenaFormationTable.EFormationType formType)
	{
		// Charge and Balance use tighter rows (-64) that start lower (106); every other type uses
		// -84 and 143.
		if(formType == ArenaFormationTable.EFormationType.Charge ||  formType == ArenaFormationTable.EFormationType.Balance)
		{
			yPer = -64f;
			BasePos.x = -23;
			BasePos.y = 106;
		}
		else
		{
			yPer = -84f;
			BasePos.x = -23;
			BasePos.y = 143;
		}
		
		// Child i of the party panel is placed at the matrix cell that ArenaFormationTable gives
		// for slot i, so child order decides which slot sits where.
		for(int i = 0; i < PartyPanel.transform.childCount; i++)
		{
			Vector2 pos = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(i, formType);
			PartyPanel.transform.GetChild(i).transform.localPosition = new Vector3(BasePos.x + (xPer * pos.x), BasePos.y + (yPer * pos.y));
		}
	}
	
	public void ResetUI()
	{
		// Reactivates the screen and registers it as the parent of the ArenaPartyFormation prefab
		// before the deck is refreshed.
		cachedGameObject.SetActive(true);
		Singleton_PrefabUI<ArenaPartyFormation>.instance.SetParentUI(cachedGameObject);
		
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.UpdatePartyDeck();
	}
	
	public override void OnCloseUI()
	{
		cachedGameObject.SetActive(false);
	}
	
	
	void UpdateShowButton()
	{
	}
	
	/// <summary>
	/// Each forwarding method passes ePageType first, so the controller always acts for the page
	/// that is showing.
	/// </summary>
	public void SelectArenaPartySlot(HeroInfo hInfo)
	{
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.SelectArenaPartySlot(hInfo);
	}
	
	public void SelectArenaParty(int SlotNum)
	{
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.SelectArenaParty(SlotNum);
	}
	
	public void DeActiveArrow()   
	{  
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.DeActiveArrow();
	}
	
	public void SetSelectHeroInfo(HeroInfo hInfo)
	{
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.SetSelectHeroInfo(hInfo);
	}
	
	public void ActiveArrow()
	{
		arenaFormationCtrl.SetPageType(ePageType);
		arenaFormationCtrl.ActiveArrow();
	}

	public void UpdatePartyDeck()
	{
		if(arenaFormationCtrl != null)
		{
			arenaFormationCtrl.SetPageType(ePageType);			
			arenaFormationCtrl.UpdatePartyDeck();
		}
	}
	
	public void OnClickHeroView()
	{
		OnClick_Show();
	}

	public void OnClick_Show()
	{
	}

	public void OnClickEnterGame()
	{
		// An empty party gets a confirm-only notice. A partly filled party gets a yes/no box that
		// calls CallBackEnterGame. A full party enters directly.
		if(DroiyanAttackGameRuleInfo.IsEmptyParty() == true)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DroiyanNotice05"));
			return;
		}

		if(DroiyanAttackGameRuleInfo.IsFullParty() == false)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
				(MessageBoxType.MBT_Both, Localization.Get("DroiyanNotice06"), CallBackEnterGame);
			return;
		}

		CallBackEnterGame(true);
	}

	public void CallBackEnterGame(bool bResult)
	{
		if(bResult == true)
		{
			// The stage code stays 0 when the protocol or the map button entry is missing. If
			// GetResMap then returns null, the method returns without any message.
			int 						iStageCode = 0;
			WebProtocol_DroiyanAttackLobbyInfo	request = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo)) as WebProtocol_DroiyanAttackLobbyInfo;
			if(request != null)
			{
				ResDroiyanAttackMapButtonInfo mapbutton = ResouceManager.instance.GetDroiyanAttackMapButtonInfo(request.iCurrentStep);
				if(mapbutton != null)
				{
					iStageCode = mapbutton.property;
				}
			}

			ResMap resMap = ResouceManager.instance.GetResMap(iStageCode);
			if(resMap == null)	return;

			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

			// Spawn data, map info and loading info are all set before the request, so they are
			// ready when the Loading scene opens.
			Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);
			SceneController.SetMapInfo(resMap, SceneController.EBattleMode.DroiyanAttack);

			LoadingController.SetLoadSceneInfo(resMap);
			RequestBattleStart();
		}
	}

	void RequestBattleStart()
	{
		WebProtocol_DroiyanAttackLobbyInfo	request = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DroiyanAttackLobbyInfo)) as WebProtocol_DroiyanAttackLobbyInfo;
		if(null != request)
		{
			request.reqType = WebProtocol_DroiyanAttackLobbyInfo.ReqType.BattleStart;
			// One handler serves both success and failure and tells them apart by iErrorCode.
			request.Request(NetworkCallBack_Start, NetworkCallBack_Start);
		}
	}
	
	void NetworkCallBack_Start(int iErrorCode)
	{
		// Pops screen-stack entries until the top is battle mode, the lobby or this attack screen.
		// This trimming runs whatever the error code is.
		if(SceneController.Mode == SceneController.EBattleMode.DroiyanAttack && ScreenChanger.StackFunc.Count > 0)
		{
			while(ScreenChanger.StackFunc.Peek().state						!= ScreenChanger.ECurrentUIState.BattleMode &&
			      ScreenChanger.StackFunc.Peek().state						!= ScreenChanger.ECurrentUIState.Lobby &&
			      ScreenChanger.StackFunc.Peek().state						!= ScreenChanger.ECurrentUIState.DroiyanAttackUI)
			{
				ScreenChanger.StackFunc.Pop();
			}
		}

		if(iErrorCode == 0)
		{
			// The Loading scene is loaded only when the error code is zero.
			Application.LoadLevel("Loading");
		}
		else
		{
		}
	}
	
	void ReturnLobby()
	{
		// Goes back to the lobby only when this attack screen is on top of the screen stack.
		if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.DroiyanAttackUI)
		{
			GameObject go = GameObject.Find("MainLobbyController");
			if(null != go)
			{
				MainLobbyController lobbyController = go.GetComponent<MainLobbyController>();
				lobbyController.ReturnLobby();
			}
		}
	}
	
	public void OnClickChangeView()
	{
		// The button label names the page that the next click will open. EPT_None matches no case
		// and does nothing.
		switch(ePageType)
		{
		case EPageType.EPT_Inventory:
			SetPageType(EPageType.EPT_Formation);
			LBChangeView.text = Localization.Get("HeroInventory");
			break;
			
		case EPageType.EPT_Formation:
			SetPageType(EPageType.EPT_Inventory);
			LBChangeView.text = Localization.Get("PartyFormation");
			break;
		}
	}

	public void SetPageType(EPageType InEType)
	{
		// The arrow is turned off under the previous page type, before ePageType changes.
		DeActiveArrow();

		ePageType = InEType;
		// SelFormType is reloaded from the saved rule info on every page switch. The inventory
		// layout uses this saved formation, and the formation page starts its preview from it.
		SelFormType = DroiyanAttackGameRuleInfo.GetCurrentFormation();

		switch(ePageType)
		{
		case EPageType.EPT_Inventory:
			PNPartyFormationList.SetActive(false);
			RootDeckMng.gameObject.SetActive(true);

			RootDeckMng.SortHeroes();
			UpdateFormation(SelFormType);

			break;

		case EPageType.EPT_Formation:
			RootDeckMng.gameObject.SetActive(false);
			PNPartyFormationList.SetActive(true);

			InitFormationItems();
			int iIndex = (int)DroiyanAttackGameRuleInfo.GetCurrentFormation();
			SelectFormation(iIndex);
			
			break;
		}

		UpdatePartyDeck();
	}

	public void SelectFormation(int Index)
	{
		// Table child i is highlighted when i equals the enum value, so the table order must
		// follow the enum order.
		QSelFormType = (ArenaFormationTable.EFormationType)Index;
		for(int i = 0; i < FormationTables.transform.childCount; i++)
		{
			UIArenaPartyForm partyForm = FormationTables.transform.GetChild(i).GetComponent<UIArenaPartyForm>();
			if(null != partyForm)
			{
				if((int)QSelFormType == i)
				{
					partyForm.SetSelect(true);
				}
				else
				{
					partyForm.SetSelect(false);
				}
			}
		}

		// Lays out the pending formation as a preview; nothing is saved yet.
		UpdateFormation(QSelFormType);
	}

	public void OnClickFormationClose()
	{
		// Going back to inventory re-lays the slots with the saved formation, which drops any
		// preview.
		SetPageType(EPageType.EPT_Inventory);
		LBChangeView.text = Localization.Get("PartyFormation");
	}
	
	public void OnClickFormationComfirm()
	{
		// Choosing the formation that is already saved opens no popup.
		if(QSelFormType == SelFormType)	return;
		
		string ClassName = string.Empty;

		switch(QSelFormType)
		{
		case ArenaFormationTable.EFormationType.Normal:
			ClassName = Localization.Get("Class_Normal");
			break;
			
		case ArenaFormationTable.EFormationType.Defence:
			ClassName = Localization.Get("Class_Defence");
			break;
			
		case ArenaFormationTable.EFormationType.Charge:
			ClassName = Localization.Get("Class_Charge");
			break;
			
		case ArenaFormationTable.EFormationType.Health:
			ClassName = Localization.Get("Class_Health");
			break;
			
		case ArenaFormationTable.EFormationType.Attack:
			ClassName = Localization.Get("Class_Attack");
			break;
			
		case ArenaFormationTable.EFormationType.Balance:
			ClassName = Localization.Get("Class_Balance");
			break;

		// Unlisted formation types exit without a popup.
		default:
			return;
		}

		Utility.Game.stringBuilder.Length = 0;
		// DroiyanNotice07 is used as a format string, with the class name in place of {0}.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("DroiyanNotice07"), ClassName);
		string message = Utility.Game.stringBuilder.ToString();

		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, message, CallBackChangeFormation);
		Utility.Game.stringBuilder.Length = 0;
	}
	
	public void CallBackChangeFormation(bool bResult)
	{
		if(bResult)
		{
			// Only a yes answer saves the pending formation. After a no, the preview stays on
			// screen while SelFormType keeps the old value.
			SelFormType = QSelFormType;
			DroiyanAttackGameRuleInfo.SetCurrentFormation(SelFormType);
			UpdateFormation(SelFormType);
		}
	}
}
