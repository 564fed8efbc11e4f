/*
 * Drives the champion-league lobby screen built on NGUI widgets: a tab bar switches one draggable
 * panel between the current opponent list, a fixed reward table, a global ranking and a friend
 * ranking. Awake caches every widget, and OpenUI must run after it. OpenUI either asks the server
 * for fresh arena data or reuses the cached protocol, and the acknowledgement fills the player's
 * own info and reopens the first tab. Ranking tabs load pages of twenty rows and fetch the next or
 * previous page when a drag ends near either end. Picking an opponent stores it until
 * EnterArenaMap starts the match and loads the battle scene.
 */
using UnityEngine;
using System;

public class ModeChampLeagueUI : MainUIParent
{
	/// <summary>
	/// Values are the tab indices sent by the tab bar: OnClickTabSet and NotifyInfoView cast the
	/// raw index to this enum.
	/// </summary>
	enum ETabMenu
	{
		FighterView = 0,	RewardView,		TotalRank,		FriendRank,		MAX
	}

	private GameObject		cachedGameObject = null;
	private UIButton_Tab		MenuTab = null;

    private GameObject		GmFighterTitleGroup = null;
    private GameObject      GmRewardTitleGroup = null;
	
	/// <summary>
	/// Shared by the opponent list and both ranking tabs; only its data source and drag-finished
	/// callback change per tab.
	/// </summary>
	private UIDraggablePanelEx	PnFighterList = null;
	private UIGrid				GridFighterList = null;
	private UIDraggablePanelEx	PnRewardList = null;

	private UILabel			LbTabMenu1Title;

	private UILabel			LbRewardGroup_BattleCount;
	
	// My목록 그룹
	private UILabel					LbMyInfo_Rank;
	private UISprite				SpMyInfo_ArenaRankGrade;
	private UILabel					LbMyInfo_Score;
	private UILabel					LbMyInfo_BattleCount;
	private UILabel					LbMyInfo_Name;

	private UIButton				BtRefreshList = null;
	private UILabel					LbRefreshList = null;

	private UILabel					LbFighterGroup_BattleCount = null;

	/// <summary>
	/// Cached arena-entry protocol; it holds the opponent list, the player's rank and score, and
	/// the refresh counters, and is assigned in ResetOpenUI.
	/// </summary>
	private WebProtocol_ArenaEnter	ModeInfoPtc = null;
	/// <summary>
	/// Cached ranking-search protocol whose RankList backs both ranking tabs; AckFriendArenaRank
	/// rewrites the ranks in that list in place.
	/// </summary>
	private WebProtocol_RankingSearch	RankSearchPtc = null;

	/// <summary>
	/// Direction of the last ranking page request: true when paging down past the end, false when
	/// paging up. AckFriendArenaRank uses it to decide which end friend ranks are counted from.
	/// </summary>
	private bool					bNextPage = true;
	/// <summary>
	/// MinFriendRank and MinFriendScore hold the rank and score of the first row of the friend page
	/// on screen, MaxFriendRank its last rank, and CurFriendScore the lowest score seen so far when
	/// paging down. Together they let a new page continue the numbering of the previous one.
	/// </summary>
	private int						MinFriendRank = 0;
	private int						CurFriendScore = int.MaxValue;
	private int						MinFriendScore = int.MaxValue;
	private int						MaxFriendRank = 0;
	/// <summary>
	/// Scroll offset, negative, past which a finished drag counts as reaching the bottom of the
	/// list; it is recomputed after every ranking page arrives.
	/// </summary>
	private float					LastDragPos = 0.0f;
		
	/// <summary>
	/// Fixed reward table of fifteen rows, filled by InitGiftItemList in Start and shown on the
	/// reward tab.
	/// </summary>
	private SGiftItem[]						GiftItemList = new SGiftItem[15];

	/// <summary>
	/// Page size for ranking requests: each request covers RankRange to RankRange + 19.
	/// </summary>
	private readonly int SearchRange = 20;

	/// <summary>
	/// First rank of the next ranking request; reset to 1 whenever a ranking tab is opened.
	/// </summary>
	private int RankRange = 1;

	/// <summary>
	/// Set only at the end of Awake; OpenUI and OnClickTabSet do nothing until it is true.
	/// </summary>
	private bool					bInitUI = false;

	/// <summary>
	/// Opponent chosen through NotifyBattleStart and used by EnterArenaMap; null means no opponent
	/// is chosen.
	/// </summary>
	private UserBattleInfo?			SelectedUserInfo = null;

	/// <summary>
	/// Clears the static row callbacks first, so fighter rows no longer route visit and battle
	/// clicks to this screen once it is hidden.
	/// </summary>
	public override void OnCloseUI ()
	{
		UIFighterItem.NotifyVisit = null;
		UIFighterItem.NotifyBattle = null;

		cachedGameObject.SetActive (false);
	}
	
	/// <summary>
	/// Looks up every widget by its hierarchy path once. A path that no longer matches the scene
	/// makes FindChild return null and throws here, leaving bInitUI false.
	/// </summary>
	void Awake()
	{
		cachedGameObject = gameObject;

		Transform	TFContent = cachedGameObject.transform;
		Transform	TFContent_Center = TFContent.FindChild("Anchor_Center/PN_RankSet").transform;

		MenuTab = TFContent.FindChild("Anchor_Center/RankTabSet").GetComponent<UIButton_Tab>();
		MenuTab.Init(0, false);
		LbTabMenu1Title = MenuTab.transform.FindChild("BT_Tab00/Label").GetComponent<UILabel>();

		LbRewardGroup_BattleCount = TFContent_Center.FindChild("SP_ListTitle/RewardGroup/LB_BattleCount").GetComponent<UILabel>();

		GmFighterTitleGroup = TFContent_Center.FindChild("SP_ListTitle/FighterGroup").gameObject;
	    GmRewardTitleGroup = TFContent_Center.FindChild ("SP_ListTitle/RewardGroup").gameObject;

        BtRefreshList		= TFContent_Center.FindChild("Button_RefreshList").GetComponent<UIButton>();
		LbRefreshList		= BtRefreshList.transform.FindChild("Label").GetComponent<UILabel>();

        PnFighterList		= TFContent_Center.FindChild("PN_FighterList").GetComponent<UIDraggablePanelEx>();
		GridFighterList		= PnFighterList.transform.FindChild("FighterGrid").GetComponent<UIGrid>();
        PnRewardList		= TFContent_Center.FindChild("PN_RewardList").GetComponent<UIDraggablePanelEx>();
		
		Transform	MyInfoGroup = TFContent_Center.FindChild("MyInfoGruop").transform;
		LbMyInfo_Rank		= MyInfoGroup.FindChild("LB_Rank").GetComponent<UILabel>();
		SpMyInfo_ArenaRankGrade = MyInfoGroup.FindChild("SP_ArenaRank").GetComponent<UISprite>();
		LbMyInfo_Score		= MyInfoGroup.FindChild("LB_Score").GetComponent<UILabel>();
		LbMyInfo_BattleCount= MyInfoGroup.FindChild("LB_BattleCount").GetComponent<UILabel>();
		LbMyInfo_Name		= MyInfoGroup.FindChild("LB_UserName").GetComponent<UILabel>();
		
		LbFighterGroup_BattleCount = GmFighterTitleGroup.transform.FindChild("LB_BattleCount").GetComponent<UILabel>();

		bInitUI = true;
	}
	void Start()
	{
		InitGiftItemList();
	}

	/// <summary>
	/// If AccountInfo reports that the refresh time has passed, the server is asked for arena data;
	/// otherwise the acknowledgement runs at once with code 0 and reuses the data the protocol
	/// already holds.
	/// </summary>
	public void OpenUI ()
	{
		if (!bInitUI) {
			return;
		}

		WebProtocol_ArenaEnter pkProtocol = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_ArenaEnter));
		if (Singleton<AccountInfo>.instance.IsRefreshTimeGetDataChampLeague ()) {
			pkProtocol.Request (new OnAckDelegate (AckEnterArenaMode), new OnAckDelegate (AckEnterArenaMode));
		} else {
			AckEnterArenaMode(0);
		}
	}
	/// <summary>
	/// Shared handler for entering the arena, refreshing the list and retrying after a failed
	/// match. Code 0 redraws the whole screen, code 1128 shows the fallback info with zero rank and
	/// score, and any other code redraws nothing.
	/// </summary>
	private void AckEnterArenaMode(int iErrorCode)
	{
		if (0 == iErrorCode)
        {
			ResetOpenUI ();
		} else if (1128 == iErrorCode) {
			UpdateMyInfoForTutorial();
		}

		// Runs whatever the error code was: it resets the protocol's RefreshTime to the default
		// date, as NotifyBattleStart also does.
		WebProtocol_ArenaEnter pkProtocol = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
		pkProtocol.RefreshTime = Utility.Game.DEFAULT_DATE_TIME;

		// While the tutorial is running, the server is told that sub-step 1 is reached, and the
		// tutorial advances only when that call succeeds.
		if (PopupUI_Tutorial2.bStartingNow)
		{
			WebProtocol_TutorialUpdate kTutorialProtocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
			kTutorialProtocol.SubStep = 1;
			kTutorialProtocol.Request(new OnAckDelegate(AckTutorial), new OnAckDelegate(AckTutorial));
		}
	}
	private void AckTutorial(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}
	}

	/// <summary>
	/// Registers the row callbacks, caches both protocols, selects tab 0 and fills the player's
	/// info before the screen is activated at the end.
	/// </summary>
	private void ResetOpenUI()
	{
		UIFighterItem.NotifyVisit = new UIFighterItem.deleNotifyVisit(NotifyInfoView);
		UIFighterItem.NotifyBattle = new UIFighterItem.deleNotifyBattle(NotifyBattleStart);

		ModeInfoPtc = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
		RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
		
		MenuTab.ForceClickTab(0);
		
		UpdateMyInfo();
		
		Singleton_PrefabUI<ArenaPartyFormation>.instance.SetParentUI(cachedGameObject);
		
		if(ModeInfoPtc.IsTestFightTime) {
			LbTabMenu1Title.text = Localization.Get ("ModeChampLeagueTestTab1");
		} else {
			LbTabMenu1Title.text = Localization.Get ("ModeChampLeagueTab1");
		}
		
		// The string builder is shared through Utility.Game, so it is emptied before use and again
		// afterwards. The same text goes to both title groups because the reward and fighter tabs
		// each show it.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("ModeChampLeagueSuccessiveCount"), Singleton<AccountInfo>.instance.Account.ArenaSuccessiveCount);
		LbRewardGroup_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		LbFighterGroup_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		Utility.Game.stringBuilder.Length = 0;

		// Any opponent picked before a refresh is dropped, because the list it came from may have
		// changed.
		SelectedUserInfo = null;
		
		cachedGameObject.SetActive (true);
	}

	
	private void NotifyCreateFighter(UIListItem item)
	{
		UIFighterItem pkDetailItem = item.Target.GetComponent<UIFighterItem> ();
		if (null != pkDetailItem) {
			pkDetailItem.Init ();
		}
	}
	/// <summary>
	/// The row index is also the index into the opponent list; a row with no opponent behind it
	/// keeps whatever it showed before.
	/// </summary>
	private void NotifyUpdateFighter(UIListItem item, int index)
	{
		UIFighterItem pkDetailItem = item.Target.GetComponent<UIFighterItem> ();
		if (null != pkDetailItem) {
			UserBattleInfo? KUserInfo = ModeInfoPtc.GetBattleUserInfo (index);
			if (KUserInfo.HasValue) {
				pkDetailItem.SetData (KUserInfo.Value.State, KUserInfo.Value.URL, KUserInfo.Value.Rank, KUserInfo.Value.RankPer, KUserInfo.Value.ArenaGrade, KUserInfo.Value.Level, KUserInfo.Value.NickName, KUserInfo.Value.Point, KUserInfo.Value.allyTeamScore, KUserInfo.Value.enemyTeamScore);
			}
		}
	}
	/// <summary>
	/// Ranking rows have no battle state, and their icon is looked up from the creature resource
	/// index; an unknown index leaves the icon name empty. Both team scores are passed as 0.
	/// </summary>
	private void NotifyUpdateRankItem(UIListItem item, int index)
    {
		UIFighterItem pkDetailItem = item.Target.GetComponent<UIFighterItem> ();
		if (null != pkDetailItem) {
			UserRankInfo kRankInfo = RankSearchPtc.RankList [index];
			
			string strResName = string.Empty;
			ResCreature pkResCreature = ResouceManager.instance.GetRes (kRankInfo.ResIndex);
			if (pkResCreature != null)
			{
				strResName = pkResCreature.IconName;
			}
			
			pkDetailItem.SetData (UserBattleInfo.EState.None, strResName, kRankInfo.Rank, kRankInfo.RankPer, kRankInfo.ArenaGrade, kRankInfo.Level, kRankInfo.NickName, kRankInfo.Point, 0, 0);
		}
    }
	
	void NotifyCreateReward(UIListItem item)
	{
        UIRewardItem pkDetailItem = item.Target.GetComponent<UIRewardItem>();
		if(null != pkDetailItem) {
			pkDetailItem.Init();
		}
	}
	/// <summary>
	/// index + 1 is passed as the row's place in the table, so the first reward row shows 1.
	/// </summary>
	void NotifyUpdateReward(UIListItem item, int index)
	{
        UIRewardItem pkDetailItem = item.Target.GetComponent<UIRewardItem>();
		if(null != pkDetailItem) {
			pkDetailItem.SetData15Grade(GiftItemList[index].RankMinRange, 
					GiftItemList[index].RankMaxRange, 
					GiftItemList[index].GradeMinRange,
					GiftItemList[index].GradeMaxRange,
					index+1, 
					GiftItemList[index].RewardCount,
					GiftItemList[index].bIsPercentage);
		}
	}

	/// <summary>
	/// Returns early while the screen is uninitialised or hidden. Each case shows the matching
	/// title group and panel; only the ranking tabs hook the drag-finished callback, and the
	/// opponent tab unhooks it.
	/// </summary>
	void OnClickTabSet(int TabIdx, int OldTabIdx)
	{
		// 초기화가 안됐을때 무시
		if (bInitUI == false || cachedGameObject.activeSelf == false) {
						return;
				}

        //-------------------------------------------------
        // 선수 목록
		switch((ETabMenu)TabIdx)
		{
        case ETabMenu.FighterView:
            PnFighterList.onDragFinished = null;
            GmFighterTitleGroup.SetActive(true);
            GmRewardTitleGroup.SetActive(false);
            
            PnFighterList.cachedGameObject.SetActive (true);
            PnRewardList.cachedGameObject.SetActive (false);

			// The opponent list is drawn only after ResetOpenUI has cached the protocol; before
			// that the panel keeps its old rows.
			if(ModeInfoPtc != null)
				PnFighterList.Init(ModeInfoPtc.BattleInfoCount, NotifyUpdateFighter, NotifyCreateFighter, null);
            break;
        
            //-------------------------------------------------
            // 보상 목록
        case ETabMenu.RewardView :
			GmFighterTitleGroup.SetActive(false);
            GmRewardTitleGroup.SetActive(true);
            
            PnFighterList.cachedGameObject.SetActive (false);
            PnRewardList.cachedGameObject.SetActive ( true );
            
            PnRewardList.Init( GiftItemList.Length, NotifyUpdateReward, NotifyCreateReward, null) ;
			break;
		
		case ETabMenu.TotalRank :
			PnFighterList.onDragFinished = NotifyRankDragFinished;

			GmFighterTitleGroup.SetActive(true);
            GmRewardTitleGroup.SetActive(false);
            
            PnFighterList.cachedGameObject.SetActive (true);
            PnRewardList.cachedGameObject.SetActive (false);

			RankRange = 1;
			RequestTotalRank();
			break;

        // Friend ranks are computed on the client from scores, so every counter is reset before
        // the first page is requested.
        case ETabMenu.FriendRank:
			PnFighterList.onDragFinished = NotifyRankDragFinished;
			MinFriendRank = 0;
			MaxFriendRank = 0;
			CurFriendScore = int.MaxValue;
			bNextPage = true;
			
			GmFighterTitleGroup.SetActive(true);
            GmRewardTitleGroup.SetActive(false);
            
            PnFighterList.cachedGameObject.SetActive ( true );
            PnRewardList.cachedGameObject.SetActive ( false );
			
			RankRange = 1;
			RequestFriendRank();
			break;
		}
	}

	/// <summary>
	/// Asks for one page of the global arena ranking starting at RankRange; for example RankRange
	/// 21 requests ranks 21 to 40. Nothing is sent before ResetOpenUI has cached the protocol.
	/// </summary>
	private void RequestTotalRank()
	{
		if(RankSearchPtc != null)
		{
			RankSearchPtc.rangeMin = RankRange;
			RankSearchPtc.rangeMax = RankRange + (SearchRange - 1);
			RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.ArenaRank;
			RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
			RankSearchPtc.Request(AckTotalAreankRank, AckTotalAreankRank);
		}
	}
	private void AckTotalAreankRank(int iErrorCode)
	{
		if (0 == iErrorCode) {
						// Height of all rows plus one, minus the visible clip height, negated. For
						// example a cell height of 100, 20 rows and a clip height of 600 give
						// -(2100 - 600) = -1500. A list shorter than the clip gives a positive
						// value, which turns off paging down.
						LastDragPos = GridFighterList.cellHeight * (RankSearchPtc.RankList.Count+1) - PnFighterList.panel.finalClipRegion.w;
						
						LastDragPos = LastDragPos * -1;
						PnFighterList.Init (RankSearchPtc.RankList.Count, NotifyUpdateRankItem, NotifyCreateFighter, null);
				}
	}

	/// <summary>
	/// Same page window as RequestTotalRank, limited to friends; AckFriendArenaRank then renumbers
	/// the returned rows.
	/// </summary>
	private void RequestFriendRank()
	{
		if(RankSearchPtc != null)
		{
			RankSearchPtc.rangeMin = RankRange;
			RankSearchPtc.rangeMax = RankRange + (SearchRange - 1);
			RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.ArenaRank;
			RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
			RankSearchPtc.Request(AckFriendArenaRank, AckFriendArenaRank);
		}
	}

	/// <summary>
	/// Same refresh-or-reuse choice as OpenUI, with AckEnterArenaMode handling both outcomes.
	/// </summary>
	private void RequestFighterList()
	{
		if(Singleton<AccountInfo>.instance.IsRefreshTimeGetDataChampLeague())
		{
			WebProtocol_ArenaEnter pkProtocol = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
			if(pkProtocol != null)
			{
				pkProtocol.Request(AckEnterArenaMode, AckEnterArenaMode);
			}
		}
		else
		{
			AckEnterArenaMode(0);
		}
	}
	

	/// <summary>
	/// Replaces the rank of each row with a friend-only rank in which tied scores share a number
	/// and the next lower score gets the next number. The first page, or a page reached by
	/// scrolling down, is numbered forward from MaxFriendRank; a page reached by scrolling up is
	/// numbered backward from MinFriendRank.
	/// </summary>
	private void AckFriendArenaRank(int iErrorCode)
	{
		if(0 == iErrorCode)
		{
			LastDragPos = GridFighterList.cellHeight * (RankSearchPtc.RankList.Count + 1) - PnFighterList.panel.finalClipRegion.w;
			
			LastDragPos = LastDragPos * -1;
			
			// Forward pass: starting after rank 0 with an unlimited score, points 500, 500, 400
			// get ranks 1, 1, 2. The stored state then becomes MinFriendRank 1, MinFriendScore
			// 500, MaxFriendRank 2 and CurFriendScore 400, ready for the next page down.
			if(bNextPage)
			{
				int iNewRank = MaxFriendRank;
				int CurScore = CurFriendScore;
				int iFirstRank = MaxFriendRank;
				int iFirstScore = CurFriendScore;
				
				for(int i = 0; i < RankSearchPtc.RankList.Count; ++i)
				{
					UserRankInfo kInfo = RankSearchPtc.RankList[i];
					
					if(kInfo.Point < CurScore)
					{
						CurScore = kInfo.Point;
						kInfo.Rank = ++iNewRank;
					}
					else
					{
						kInfo.Rank = iNewRank;
					}
					
					if(i == 0)
					{
						iFirstRank = kInfo.Rank;
						iFirstScore = kInfo.Point;
					}
					
					RankSearchPtc.RankList[i] = kInfo;
				}
				
				MinFriendRank = iFirstRank;
				MinFriendScore = iFirstScore;
				MaxFriendRank = iNewRank;
				CurFriendScore = CurScore;
			}
			else
			{
				int iNewRank = MinFriendRank;
				int CurScore = MinFriendScore;
				int iLastRank = MinFriendRank;
				int iLastScore = MinFriendScore;
				
				for(int i = RankSearchPtc.RankList.Count-1; i >= 0; --i)
				{
					UserRankInfo kInfo = RankSearchPtc.RankList[i];
					
					if(kInfo.Point > CurScore)
					{
						CurScore = kInfo.Point;
						iNewRank = Mathf.Max(1, --iNewRank);
						kInfo.Rank = iNewRank;
					}
					else
					{
						kInfo.Rank = iNewRank;
					}
					
					if(i == RankSearchPtc.RankList.Count-1)
					{
						iLastRank = kInfo.Rank;
						iLastScore = kInfo.Point;
					}
					
					RankSearchPtc.RankList[i] = kInfo;
				}
				
				MaxFriendRank = iLastRank;
				MinFriendRank = iNewRank;
				MinFriendScore = CurScore;
				CurFriendScore = iLastScore;
			}
			
			PnFighterList.Init(RankSearchPtc.RankList.Count, NotifyUpdateRankItem, NotifyCreateFighter, null);
		}
	}

	/// <summary>
	/// Finds the lobby controller by object name and asks it to open the arena squad screen;
	/// nothing happens if no such object exists.
	/// </summary>
	public void OnClick_ChangeParty()
	{
		GameObject pkMainLobbyController = GameObject.Find("MainLobbyController");
		if(pkMainLobbyController != null)
		{
			MainLobbyController info = pkMainLobbyController.GetComponent<MainLobbyController>();
            info.OnClick_ArenaSquadMngUI();
		}
	}

	/// <summary>
	/// A refresh is refused when no arena attempts are left or during a test fight. Otherwise the
	/// gold price is looked up for the next refresh (RefreshCount + 1) and shown in a confirmation
	/// box.
	/// </summary>
	public void OnClick_RefreshList()
	{
		SelectedUserInfo = null;
		
		if (Singleton<AccountInfo>.instance.Account.ArenaCount <= 0) 
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageArenaNoEnoughKeyAndNoRefresh"));
			
			return;
		}
		
		if(ModeInfoPtc != null && ModeInfoPtc.IsTestFightTime)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get ("MessageNoRefreshInTestFight"));
			
			return;
		}
		
		if(ModeInfoPtc != null)
		{
			int goldOfChampLeagueRefreshList = ResouceManager.instance.GetGoldOfChampLeagueRefreshList( ModeInfoPtc.RefreshCount+1);

			Singleton_PrefabUI<PopupMessageBox_RefreshUserList>.instance.MessageBox( goldOfChampLeagueRefreshList, MessageBoxRefreshUserList);
		}
	}
	/// <summary>
	/// The refreshed list comes back through AckEnterArenaMode, which redraws the screen just as on
	/// opening.
	/// </summary>
	private void MessageBoxRefreshUserList(bool bResult)
	{
		if( bResult )
		{
			ModeInfoPtc.RequestRefreshList(AckEnterArenaMode, AckEnterArenaMode);
		}
	}

	/// <summary>
	/// Fills the player's info with zero rank, zero percent and zero score instead of protocol
	/// values, and forces the normal first-tab title, for the case where AckEnterArenaMode gets
	/// code 1128.
	/// </summary>
	private void UpdateMyInfoForTutorial()
	{
		MenuTab.ForceClickTab(0);

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append (Localization.Get ("RankTitle"));
		Utility.Game.stringBuilder.Append (" ");
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("HeroModeItemRank"), 0);
		Utility.Game.stringBuilder.AppendFormat(" [00FF00]({0:N0}%)", 0);
		LbMyInfo_Rank.text = Utility.Game.stringBuilder.ToString ();
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("HeroModeItemPoint"), 0);
		LbMyInfo_Score.text = Utility.Game.stringBuilder.ToString ();
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("RemainedCount"), Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
		LbMyInfo_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		
		SpMyInfo_ArenaRankGrade.spriteName = Utility.Game.GetSpArenaRankGrade (Singleton<AccountInfo>.instance.Account.ArenaRankGrade);
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("Level"), Singleton<AccountInfo>.instance.Account.Level);
		Utility.Game.stringBuilder.AppendFormat (" [FFFFFF]{0}", Singleton<AccountInfo>.instance.Account.NickName);
		LbMyInfo_Name.text = Utility.Game.stringBuilder.ToString ();

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("ModeChampLeagueSuccessiveCount"), Singleton<AccountInfo>.instance.Account.ArenaSuccessiveCount);
		LbRewardGroup_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		LbFighterGroup_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		Utility.Game.stringBuilder.Length = 0;

		LbTabMenu1Title.text = Localization.Get ("ModeChampLeagueTab1");
	}
	
	/// <summary>
	/// Builds the player's info labels from ModeInfoPtc and AccountInfo. The rank label joins the
	/// localized rank text with a green percentage, for example " [00FF00](12%)", where N0 formats
	/// the percentage without decimals.
	/// </summary>
	private void UpdateMyInfo()
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append (Localization.Get ("RankTitle"));
		Utility.Game.stringBuilder.Append (" ");
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("HeroModeItemRank"), ModeInfoPtc.Rank);
		Utility.Game.stringBuilder.AppendFormat(" [00FF00]({0:N0}%)",  ModeInfoPtc.RankPer);
		LbMyInfo_Rank.text = Utility.Game.stringBuilder.ToString ();
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("HeroModeItemPoint"), ModeInfoPtc.Point);
		LbMyInfo_Score.text = Utility.Game.stringBuilder.ToString ();
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("RemainedCount"), Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
		LbMyInfo_BattleCount.text = Utility.Game.stringBuilder.ToString ();
		
		SpMyInfo_ArenaRankGrade.spriteName = Utility.Game.GetSpArenaRankGrade (Singleton<AccountInfo>.instance.Account.ArenaRankGrade);
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat (Localization.Get ("Level"), Singleton<AccountInfo>.instance.Account.Level);
		Utility.Game.stringBuilder.AppendFormat (" [FFFFFF]{0}", Singleton<AccountInfo>.instance.Account.NickName);
		LbMyInfo_Name.text = Utility.Game.stringBuilder.ToString ();
		
		Utility.Game.stringBuilder.Length = 0;
	}
	
	/// <summary>
	/// Each GradeRange value is split into two digits: 46 gives a minimum grade of 4 and a maximum
	/// of 6. Rows 0 to 2 show absolute rank ranges, and rows 3 onward mark their rank bounds as
	/// percentages.
	/// </summary>
	void InitGiftItemList()
	{
        // 보상표 그룹 데이터
		int[] 	RankMinRange = {1, 2, 21,0, 2, 6, 11, 21, 31, 41, 51,  61,  71,  81,  91};
		int[] 	RankMaxRange = {1,20, 100,1, 5, 10,20, 30, 40, 50, 60,  70,  80,  90, 100};
		int[] 	RewardCount = {600, 400, 320 ,240, 200, 160, 128, 104, 80, 64, 48, 32, 24, 16, 8};
		int[]  GradeRange = {56, 46, 46, 46, 46, 36, 35, 35, 35, 25, 25, 25, 25, 14, 14, 13, 13, 12};
		
		for(int i = 0; i < GiftItemList.Length; ++i)
		{
			if(i < 3)
				GiftItemList[i].bIsPercentage = false;
			else
				GiftItemList[i].bIsPercentage = true;
			
			GiftItemList[i].GradeMinRange = (byte)(GradeRange[i] / 10);
			GiftItemList[i].GradeMaxRange = (byte)(GradeRange[i]  % 10);
			
			GiftItemList[i].RewardCount = RewardCount[i];
			GiftItemList[i].RankMinRange = RankMinRange[i];
			GiftItemList[i].RankMaxRange = RankMaxRange[i];
		}
	}
	
	/// <summary>
	/// The player ID comes from the ranking page on the ranking tabs and from the opponent list on
	/// the opponent tab; the reward tab, or an opponent index with no data, sends no request.
	/// </summary>
	void NotifyInfoView(int index)
	{
		WebProtocol_ArenaGetUserInfo pkProtocol = (WebProtocol_ArenaGetUserInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo));
		
		if(pkProtocol)
		{
			switch((ETabMenu)MenuTab.SelectedTabIndex)
			{
			case ETabMenu.TotalRank :
			case ETabMenu.FriendRank:
				{
					pkProtocol.getUserSeq = RankSearchPtc.RankList[index].UID;
				}
				break;
			case ETabMenu.FighterView :
				UserBattleInfo? KUserInfo = ModeInfoPtc.GetBattleUserInfo(index);
				if (KUserInfo.HasValue) {
					pkProtocol.getUserSeq = KUserInfo.Value.UID;
				} else {
					return;
				}
				break;
			default :
				return;
			}
			
			pkProtocol.Request(AckArenaGetUserInfo, AckArenaGetUserInfo);
		}
	}
	
	/// <summary>
	/// An opponent can be picked only if arena attempts remain and each of the seven hero slots 0
	/// to 6 returned by GetHero with first argument 4 holds a hero. The pick is stored, and the
	/// party formation window opens.
	/// </summary>
	void NotifyBattleStart(int index)
	{
		if (Singleton<AccountInfo>.instance.Account.ArenaCount <= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get ("ArenaLowCount"));
			
			return;
		}
		
		for(int i = 0; i < 7; ++i)
		{
			HeroInfo kHero = Singleton<AccountInfo>.instance.GetHero(4, i);
			
			if(kHero == null)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get ("ErrorArenaHeroNum"));
				
				return;
			}
		}
		
		WebProtocol_ArenaEnter pkProtocol = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
		pkProtocol.RefreshTime = Utility.Game.DEFAULT_DATE_TIME;

		// The opponent always comes from the opponent list, whichever tab is selected.
		SelectedUserInfo = ModeInfoPtc.GetBattleUserInfo (index);

		Singleton_PrefabUI<ArenaPartyFormation>.instance.OpenWindow();
	}

	/// <summary>
	/// Each returned hero is added to the hero view before it opens; an empty hero list shows a
	/// notice instead.
	/// </summary>
	void AckArenaGetUserInfo(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			WebProtocol_ArenaGetUserInfo pkProtocol = (WebProtocol_ArenaGetUserInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaGetUserInfo));
			if(pkProtocol != null)
			{
				if(pkProtocol.heroList.Count > 0)
				{
					for(int i = 0; i < pkProtocol.heroList.Count; ++i)
					{
						Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(pkProtocol.heroList[i]);
					}
					Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(PopupUI_FriendHeroView.UIType.Guardian, pkProtocol.getUserSeq);
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoticeNoHero"));
				}
			}
		}
	}

	/// <summary>
	/// Called when a ranking drag ends. Scrolling past LastDragPos with a full page of twenty
	/// loaded requests the page after rangeMax; otherwise, if the current page does not start at
	/// rank 1 and the list is pulled more than one cell past the top, the page twenty ranks earlier
	/// is requested.
	/// </summary>
	void NotifyRankDragFinished()
	{
				// 스크롤이 맨아래 대충 이쯤가면 데이터 추가로 요구하는 로직
		if(LastDragPos < 0)
		{
						if(PnFighterList.panel.finalClipRegion.y < LastDragPos &&
								RankSearchPtc.RankList.Count > this.SearchRange - 1)
						{
								// For example, after ranks 21 to 40 the next request starts at 41.
								RankRange = (int)RankSearchPtc.rangeMax + 1;
				bNextPage = true;
				// 랭크를 요구
				// 총계인지 친구 인지
				if (MenuTab.SelectedTabIndex == (int)ModeChampLeagueUI.ETabMenu.TotalRank) {
										RequestTotalRank ();
								} else {
					RequestFriendRank();
				}
				return;
			}
		}
		
					// 스크롤이 맨위 대충 이쯤가면 데이터 추가로 요구하는 로직
					if (RankRange > this.SearchRange) 
        {
			if(PnFighterList.panel.finalClipRegion.y > GridFighterList.cellHeight)
            {
								// For example, a page starting at 41 goes back to 21, and
								// Mathf.Max keeps the start at 1 or more.
								RankRange = (int)Mathf.Max (1, RankSearchPtc.rangeMin - this.SearchRange);
				bNextPage = false;
				// 랭크를 요구
				// 총계인지 친구 인지
				if (MenuTab.SelectedTabIndex == (int)ModeChampLeagueUI.ETabMenu.TotalRank) {
										RequestTotalRank ();
								} else {
					RequestFriendRank();
				}
			}
		}			
	}

	/// <summary>
	/// The formation window is closed before going to the squad screen, so the two are not open
	/// together.
	/// </summary>
	public void OpenHeroDeckPanel ()
	{
		Singleton_PrefabUI<ArenaPartyFormation>.instance.CloseWindow(true);
		
		OnClick_ChangeParty ();
	}

	/// <summary>
	/// With a chosen opponent, the arena protocol is told which opponent comes next and the start
	/// request targets that player; without one, the request is sent without setting an enemy ID.
	/// </summary>
	public void EnterArenaMap() {
		WebProtocol_ArenaStart pkArenaStartProtocol = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_ArenaStart));
		if (pkArenaStartProtocol != null) {

			if (SelectedUserInfo.HasValue) {
				ModeInfoPtc.UpdateNextBattleUserInfo (SelectedUserInfo.Value.UID);
				pkArenaStartProtocol.enemyUserUID = SelectedUserInfo.Value.UID;
			}
			
			pkArenaStartProtocol.bIsFriendBattle = false;
			pkArenaStartProtocol.mapIndex = "1002";
			pkArenaStartProtocol.Request (AckHeroArenaStart, AckHeroArenaStart);
		}
	}
	
	/// <summary>
	/// A TakeNewFigher result clears the chosen opponent and offers a choice: retry the start or
	/// reload the opponent list. Any other successful result sets up map 1002 in Arena7 mode and
	/// switches to the loading scene.
	/// </summary>
	private void AckHeroArenaStart(int iErrorCode){
		if (iErrorCode == 0) {
			WebProtocol_ArenaStart pkArenaStartProtocol = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_ArenaStart));
			
			if(pkArenaStartProtocol.reason == WebProtocol_ArenaStart.FailedReason.TakeNewFigher)
			{
				SelectedUserInfo = null;

				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("MessageModeChampLeagueNoMatch"), MessageBoxNoMatch);
				return;
			}

			// If the map resource is missing, the scene is not changed and the screen stays as it
			// is.
			ResMap pkResourceInfo = ResouceManager.instance.GetResMap(1002);
			if(pkResourceInfo == null)
				return;
			
			//// 선택한 맵의 모드를 아레나로 셋팅한다.
			SceneController.SetMapInfo(pkResourceInfo, SceneController.EBattleMode.Arena7);
			
			//// 로딩씬에 들어갈때 정보 저장
			LoadingController.SetLoadSceneInfo(pkResourceInfo);
			
			// 선택한 맵의 로딩 홤면으로 화면 전환
			Application.LoadLevel("Loading");
		}
	}

	/// <summary>
	/// Yes retries the start with no opponent chosen; no requests arena data again, and
	/// AckEnterArenaMode redraws the list.
	/// </summary>
	private void MessageBoxNoMatch(bool bResult)
	{
		if (bResult) {
			EnterArenaMap();
		} else {
				ModeInfoPtc.Request(AckEnterArenaMode, AckEnterArenaMode);
		}
	}

	public void OnClickChampLeagueQnA()
	{
		Singleton_PrefabUI<PopupUI_HelpDesc>.instance.OpenWindow(Localization.Get ("UITopInfoHeroArena")
		                                                         , Localization.Get ("ModeChampLeagueTip2"));
	}

	#region Struct

	/// <summary>
	/// One reward-table row: a rank range, which rows 3 onward read as percentages, a grade range
	/// split from one two-digit value, and a reward amount.
	/// </summary>
	struct SGiftItem
	{
		public int 	RankMinRange;
		public int 	RankMaxRange;
		public int 	RewardCount;
		
		public byte	GradeMinRange;
		public byte	GradeMaxRange;
		
		public bool bIsPercentage;
	}

	#endregion
}
