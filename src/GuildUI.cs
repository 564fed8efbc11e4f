/*
 * Drives the guild screen: a tab bar switches between the player's own guild, guild rankings, a
 * name search and a recommended-guild list, and each list panel is filled from server responses.
 * Start caches every child widget by hierarchy path, then deactivates the object, and from then on
 * each OnEnable reopens the MyGuild tab. The tab handler hides all panels and popups before
 * showing the chosen one. The ranking, search and recommended lists share one pool of
 * UIGuildInfoItem objects, which are reparented into whichever grid is being filled, so
 * ActiveGuildCount must be reset through ClearGuildInfo before each refill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildUI : MainUIParent
{
    /// <summary>
    /// Page size for ranking requests: each request asks for ranks rangeMin to rangeMin + 14, and a
    /// full page of 15 rows is the condition for allowing the next page.
    /// </summary>
    private const int SearchRange = 15;

    /// <summary>
    /// Set only at the end of Start; the enable and tab handlers return early while it is false,
    /// because the widget references are still null until then.
    /// </summary>
    private bool bInitUI;

    private UIButton_Tab GuildTabs;
    private GameObject MyGuildNone;

    private GameObject PnGuildRank;
    private UIPanel PnGuildRankDrag;
    private UIScrollView PnDraggableRank;
    private UIButton BtGuildLeagueReward;
    private UIGrid GuildRankGrid;
    private UIButton_Tab GuildLandSelectTab;
    /// <summary>
    /// One label per dominion land button, filled in Start with the localized land order text.
    /// </summary>
    private UILabel[] LbGuildSelLand = new UILabel[ Utility.Game.DOMINION_MODE_LAND_MAX ];
    /// <summary>
    /// Number of pooled items currently shown; it is also the index of the next pool item to hand
    /// out.
    /// </summary>
    private int ActiveGuildCount;
    private bool bNext;
    /// <summary>
    /// First rank of the page currently requested; the land tab handler resets it to 1 and paging
    /// moves it by SearchRange.
    /// </summary>
    private int RankRange;

    private UILabel LbGuildScoreTitle;

    private GameObject PnGuildFind;
    private UIScrollView PnGuildFindDrag;
    private UIGrid GuildFindGrid;
    private UILabel LbInputFindGuildName;
    private WebProtocol_GuildFind FindGuildProtocol;
    /// <summary>
    /// Shared item pool for all three list panels; it starts with 15 items and grows in steps of 5
    /// when a list needs more rows.
    /// </summary>
    private List<UIGuildInfoItem> GuildList = new List<UIGuildInfoItem>();

    private GameObject PnRecGuild;
    private UIScrollView PnRecGuildDrag;
    private UIGrid RecGuildGrid;

    private UISliderOption SoRecommendGuildFlag;

    private UITweenRotation TwServerRequestReady;
    private GameObject CantFindGuild;

    /// <summary>
    /// True right after the screen is entered, so that a player with no guild is sent once to the
    /// recommended list instead of seeing the empty my-guild panel.
    /// </summary>
    private bool bChkFirstEnter;

    /// <summary>
    /// Values are cast to int and used as tab indices on GuildTabs, so their order must match the
    /// order of the tab buttons.
    /// </summary>
    private enum EGuildUITab
    {
        MyGuild,
        RankGuild,
        RecGuildList,
        FindGuild,
        ManageGuild,
		GuildBoard,

        Max,
    }

    //-----------------------------------------------------------------------------
    // Int
    private bool GuildAutoJoinFlag
    {
        // Writes 0 the first time the key is read, so a fresh install reads false, and any stored
        // value other than 1 also reads false.
        get
        {
            if (!PlayerPrefs.HasKey( "GuildAutoJoinFlag" ))
            {
                PlayerPrefs.SetInt( "GuildAutoJoinFlag", 0 );
            }
            return PlayerPrefs.GetInt( "GuildAutoJoinFlag" ) == 1;
        }
        // Stored as 1 or 0 in PlayerPrefs so the recommended-list auto-join filter persists
        // between sessions.
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt( "GuildAutoJoinFlag", 1 );
            }
            else
            {
                PlayerPrefs.SetInt( "GuildAutoJoinFlag", 0 );
            }
        }
    }

    /// <summary>
    /// Lookups use fixed child paths, so renaming a node in the prefab makes FindChild return null
    /// and the following GetComponent call throws.
    /// </summary>
    private void Start()
    {
        GuildTabs = transform.FindChild( "GuildAnchor_Center/GuildTabSet" ).GetComponent<UIButton_Tab>();
        MyGuildNone = transform.FindChild( "GuildAnchor_Center/Pn_MyGuild_None" ).gameObject;
        MyGuildNone.SetActive( false );

        //-----------------------------------------------------------------------------
        // GuildRank
        PnGuildRank = transform.FindChild( "GuildAnchor_Center/PN_GuildRank" ).gameObject;

        BtGuildLeagueReward = PnGuildRank.transform.FindChild( "BT_GuildLeagueReward" ).GetComponent<UIButton>();
        GuildLandSelectTab = PnGuildRank.transform.FindChild( "GuildLandTabSet" ).GetComponent<UIButton_Tab>();
       

        for (int i = 0; i < Utility.Game.DOMINION_MODE_LAND_MAX; ++i)
        {
            // The shared StringBuilder is cleared before each use because other code also appends
            // to it.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat( "BtLandSelect{0}", i + 1 );
            Transform tObj = GuildLandSelectTab.transform.FindChild( Utility.Game.stringBuilder.ToString() );
            LbGuildSelLand[i] = tObj.FindChild( "Label" ).GetComponent<UILabel>();
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat( Localization.Get("DominionModeOrder"), i + 1 );
            LbGuildSelLand[i].text = Utility.Game.stringBuilder.ToString();
        }

        LbGuildScoreTitle = PnGuildRank.transform.FindChild( "SP_ListTitle/LB_TowerPoint" ).GetComponent<UILabel>();
        // This tab is labelled with the hero arena text after the loop, replacing any land label
        // the loop wrote on the same button; index 7 is the tab the ranking code treats as the
        // league ranking.
        UILabel tHeroArenaTabLabel = GuildLandSelectTab.transform.FindChild( "BtLandSelect8/Label" ).GetComponent<UILabel>();
        tHeroArenaTabLabel.text = Localization.Get( "UITopInfoHeroArena" );

        Utility.Game.stringBuilder.Length = 0;
        PnGuildRankDrag = PnGuildRank.transform.FindChild( "PN_GuildRankList" ).GetComponent<UIPanel>();
        PnDraggableRank = PnGuildRankDrag.GetComponent<UIScrollView>();
        GuildRankGrid = PnGuildRankDrag.transform.FindChild( "GuildRankGrid" ).GetComponent<UIGrid>();
        // Fills the pool with one page worth of items under the rank grid before any list is
        // requested.
        PrecacheGuildList( 15 );
        PnGuildRank.SetActive( false );

        //-----------------------------------------------------------------------------
        // FindGuild
        PnGuildFind = transform.FindChild( "GuildAnchor_Center/PN_GuildFind" ).gameObject;
        PnGuildFindDrag = PnGuildFind.transform.FindChild( "PN_GuildFindList" ).GetComponent<UIScrollView>();
        GuildFindGrid = PnGuildFindDrag.transform.FindChild( "GuildFindGrid" ).GetComponent<UIGrid>();
        LbInputFindGuildName = PnGuildFind.transform.FindChild( "Input_FindGuildName/LB_InputFindGuildName" ).GetComponent<UILabel>();
        PnGuildFind.SetActive( false );
        CantFindGuild = PnGuildFind.transform.FindChild( "LbCantFind" ).gameObject;

        // RecGuildList==========================
        PnRecGuild = transform.FindChild( "GuildAnchor_Center/PN_RecGuildList" ).gameObject;
        PnRecGuildDrag = PnRecGuild.transform.FindChild( "PN_RecGuildList" ).GetComponent<UIScrollView>();
        RecGuildGrid = PnRecGuildDrag.transform.FindChild( "RecGuildGrid" ).GetComponent<UIGrid>();
        PnRecGuild.SetActive( false );

        SoRecommendGuildFlag = PnRecGuild.transform.FindChild( "SO_RecommendGuildFlag" ).GetComponent<UISliderOption>();
        TwServerRequestReady = PnRecGuild.transform.FindChild( "BT_WorkingMark/Background" ).GetComponent<UITweenRotation>();
        TwServerRequestReady.ResetToBeginning();

        // The guild battle button is hidden when that content is not open for this account.
        if (Utility.GameContens.IsOpenedContents( Utility.GameContens.EContensType.EC_GuildBattle ) == false)
        {
            transform.FindChild( "GuildAnchor_Center/BT_GuildVS" ).gameObject.SetActive( false );
        }
        // Deactivating here means the next activation runs OnEnable with bInitUI already true,
        // which opens the MyGuild tab.
        bInitUI = true;
        gameObject.SetActive( false );
    }

    //-----------------------------------------------------------------------------
    private void OnEnable()
    {
        // OnEnable also fires before Start on the first activation, when no references are cached
        // yet, so it does nothing then.
        if (bInitUI == false)
            return;

        InitGuildDisplay();
        CantFindGuild.SetActive( false );
    }

    //-----------------------------------------------------------------------------
    // (Override) MainUIParent
    public override void OnCloseUI()
    {
        // The slider state is saved on close because it is only written to PlayerPrefs when the
        // recommended panel is hidden or the UI closes.
        GuildAutoJoinFlag = SoRecommendGuildFlag.CheckState;

        if (Singleton_PrefabUI<PopupUI_MakeGuild>.instance.gameObject.activeSelf == true)
        {
          Singleton_PrefabUI<PopupUI_MakeGuild>.instance.CloseWindow( true );
        }
        if (Singleton_PrefabUI<PopupUI_GuildInfo>.instance.gameObject.activeSelf == true)
        {
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow( true );
        }

        gameObject.SetActive( false );
    }

    /// <summary>
    /// Called by the tab bar with the new and previous indices; ForceClickTab calls from this class
    /// come back through here.
    /// </summary>
    public void OnClickGuildTab( int TabIdx, int OldTabIdx )
    {
        if (bInitUI == false || gameObject.activeSelf == false)
            return;

        // Every panel and both popups are closed first, so each case only needs to open its own
        // view.
        OnCloseOldTab();

        //----------------------------------------------------------------------------------
        // MyGuild, Ranking, FindingGuild, 처음이면 MyGuild를 연다.
        switch (TabIdx)
        {
            case (int)EGuildUITab.MyGuild:
                // The server is asked again only when the account's refresh interval has passed;
                // otherwise both callbacks are invoked directly with code 0 to reuse the guild
                // data already held in AccountInfo.
                if( Singleton<AccountInfo>.instance.IsRefreshTimeGuildFriends() == true )
                {
                    Singleton<WebClientController>.instance.RequestProtocol(
                            typeof( WebProtocol_GuildMyInfo ),
                            AckMyGuildInfo,
                            AckMyGuildUserInfo );
                }                
                else
                {
                    AckMyGuildInfo( 0 );
                    AckMyGuildUserInfo( 0 );
                }
                break;
            case (int)EGuildUITab.RankGuild:
                PnGuildRank.SetActive( true );
                InitGuildRankList();
                break;
            case (int)EGuildUITab.FindGuild:
                PnGuildFind.SetActive( true );
                break;
            case (int)EGuildUITab.RecGuildList:
                PnRecGuild.SetActive( true );
                SoRecommendGuildFlag.CheckState = GuildAutoJoinFlag;
                RequestRecommendedGuildList();
                break;
            case (int)EGuildUITab.ManageGuild:

                // Only a player below the Normal grade may open guild management; Normal members
                // get an error message and players without a guild are sent to the recommended
                // list.
                if (Singleton<AccountInfo>.instance.Account.HasGuild())
                {
                    //길드 관리 할 권한이 있는지의 여부 ( 부치프 이상 ) ( 현재는 일반 유저일 경우만 막음 )                    
                    if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Normal)
                    {
                        //없음 - 풍선도움말 출력
                        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                            MessageBoxType.MBT_Confirm,
                            Localization.Get( "ErrorGuildGrade" ),
                            null, null, null, null,
                            TextAlignment.Center,
                            "Sound_Ui_lobby_button_click" );
                    }
                    else
                    {
                        //길드 정보 관리 창 ( 현재 보유한 길드 정보를 넘겨준다. )
                        Singleton_PrefabUI<PopupUI_MakeGuild>.instance.OpenWindow(
                            PopupUI_MakeGuild.EUIType.GuildManage,
                            Singleton<AccountInfo>.instance.Guild,
                            PopupUI_MakeGuildManageResult );
                    }
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                        MessageBoxType.MBT_Confirm,
                        Localization.Get( "Guild_MyGuildNone" ),
                        null, null, null, null,
                        TextAlignment.Center,
                        "Sound_Ui_lobby_button_click" );
                    
                    // This switches the tab again, so the recommended panel replaces the
                    // management tab that was just selected.
                    OnClickOpenRecGuildList();
                }
                break;
			case (int)EGuildUITab.GuildBoard:
				// With a guild, the community view is opened by sending a message to the lobby
				// controller; without one, the previous tab is restored so the tab bar does not
				// stay on a tab with no content.
				if( Singleton<AccountInfo>.instance.Account.HasGuild() )
				{
					GameObject kMainLobby = GameObject.Find( "MainLobbyController" );
					kMainLobby.SendMessage( "OnClickGuildCommunity" );
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                        MessageBoxType.MBT_Confirm,
                        Localization.Get( "Guild_MyGuildNone" ),
                        null, null, null, null,
                        TextAlignment.Center,
                        "Sound_Ui_lobby_button_click" );
                    
                    GuildTabs.ForceClickTab( OldTabIdx );
				}
				break;
        }
    }

    /// <summary>
    /// Acts only on the success code. A player without a guild is redirected to the recommended
    /// list on the first entry and shown the empty panel on later visits; a player with a guild
    /// gets the guild info popup.
    /// </summary>
    private void AckMyGuildInfo( int iErrorCode )
    {
        //가입한 길드가 있는지 확인 
        if (iErrorCode == (int)Protocol.Result.Success)
        {
            if( Singleton<AccountInfo>.instance.Account.HasGuild() == false )
            {
                // The flag is cleared after the redirect, so returning to MyGuild later shows the
                // empty panel instead of redirecting again.
                if (bChkFirstEnter)
                {
                    OnClickOpenRecGuildList();
                    bChkFirstEnter = false;
                }
                else
                {
                    //없음 - 가입해주세요라고 출력       
                    MyGuildNone.SetActive( true );
                }
               
            }
            else
            {
                //있음 - 길드 정보 화면 출력                
                Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow( Singleton<AccountInfo>.instance.Guild, this.gameObject, null );
            }
        }    
    }

    /// <summary>
    /// Fills the member list of the guild info popup; it is the second callback of the same
    /// my-guild request.
    /// </summary>
    private void AckMyGuildUserInfo( int iErrorCode )
    {      
        if (iErrorCode == (int)Protocol.Result.Success)
        {
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
        }
    }


    //----------------------------------------------------------------------------------
    // MyGuildInfoListClick
    public void OnClickMyGuildInfo()
    {
        // Selecting through the tab bar runs OnClickGuildTab, so the tab highlight and the panel
        // state stay in sync.
        GuildTabs.ForceClickTab( (int)EGuildUITab.MyGuild );
    }

    //----------------------------------------------------------------------------------
    // FindGuildListClick
    public void OnClickOpenFindGuild()
    {
        GuildTabs.ForceClickTab( (int)EGuildUITab.FindGuild );
    }

	public void OnClickOpenGuildRank()
	{
		GuildTabs.ForceClickTab( (int)EGuildUITab.RankGuild );
	}

    //----------------------------------------------------------------------------------
    // RecommendGuildListClick
    public void OnClickOpenRecGuildList()
    {
        GuildTabs.ForceClickTab( (int)EGuildUITab.RecGuildList );
    }

    //----------------------------------------------------------------------------------
    // MakeGuildClick
    public void OnClickOpenMakeGuild()
    {       
        MyGuildNone.SetActive( false );
        // The empty panel is hidden so it does not show behind the creation popup; no result
        // callback is passed.
        Singleton_PrefabUI<PopupUI_MakeGuild>.instance.OpenWindow( PopupUI_MakeGuild.EUIType.MakeGuild, null, null );
    }

    /// <summary>
    /// Does nothing when no object named MainLobbyController is in the scene.
    /// </summary>
    public void OnClickOpenGuildVS()
    {
        GameObject tMainLobbyController = GameObject.Find( "MainLobbyController" );
        if( tMainLobbyController != null )
        {
            MainLobbyController tController = tMainLobbyController.GetComponent<MainLobbyController>();
            tController.OnClick_GuildVS();
        }
    }

    //----------------------------------------------------------------------------------
    // 길드 관리 창에서 길드 관리 or 나가기를 눌렀다면
    void PopupUI_MakeGuildManageResult( bool bResult )
    {
        // The bool result is ignored; the guild info is saved whenever the management popup
        // reports back.
        Singleton_PrefabUI<PopupUI_MakeGuild>.instance.SaveGuildInfo();
    }
    
    #region 길드 리스트
    
    /// <summary>
    /// Each new item is loaded from Resources, parented to the rank grid with a reset local
    /// transform, initialised, added to the pool and left inactive until a list setter shows it.
    /// </summary>
    private void PrecacheGuildList( int Count )
    {
        for (int i = 0; i < Count; ++i)
        {
            GameObject Obj = Instantiate( Resources.Load( "Prefabs/UI/UIGuildInfoItem" ), Vector3.zero, Quaternion.identity ) as GameObject;
            Transform ParentObj = Obj.transform;
            // Items always start under the rank grid; the find and recommended setters reparent
            // them when they use them.
            ParentObj.parent = GuildRankGrid.transform;
            ParentObj.localPosition = Vector3.zero;
            ParentObj.localRotation = Quaternion.identity;
            ParentObj.localScale = Vector3.one;
            UIGuildInfoItem item = Obj.GetComponent<UIGuildInfoItem>();
            item.Init();
            GuildList.Add( item );
            Obj.SetActive( false );
        }
    }

    #endregion

    #region 길드 관련 탭 관련 초기화

    /// <summary>
    /// Also closes the make-guild and guild-info popups, because they are opened by tabs and would
    /// otherwise stay over the next panel.
    /// </summary>
    public void OnCloseOldTab()
    {
        OnCloseAllTab();
        if (Singleton_PrefabUI<PopupUI_MakeGuild>.instance.gameObject.activeSelf == true)
        {
            Singleton_PrefabUI<PopupUI_MakeGuild>.instance.CloseWindow( true );
        }
        if (Singleton_PrefabUI<PopupUI_GuildInfo>.instance.gameObject.activeSelf == true)
        {
            Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow( true );
        }
    }

    /// <summary>
    /// Hiding the recommended panel also stores its auto-join slider state, so a tab switch keeps
    /// the choice as closing the UI does.
    /// </summary>
    public void OnCloseAllTab()
    {
        
        if( MyGuildNone.activeSelf == true )
        {
            MyGuildNone.SetActive( false );
        }

        if (PnGuildRank.activeSelf == true)
        {
            PnGuildRank.SetActive( false );
        }
        
        if (PnGuildFind.activeSelf == true)
        {
            PnGuildFind.SetActive( false );
        }

        if (MyGuildNone.activeSelf == true)
        {
            MyGuildNone.SetActive( false );
        }

        if (PnRecGuild.activeSelf == true)
        {
            GuildAutoJoinFlag = SoRecommendGuildFlag.CheckState;
            PnRecGuild.SetActive( false );
        }
    }

    #endregion

    #region 길드 랭킹
    
    /// <summary>
    /// Clears the old rows first; during the dominion account-time restriction it shows a message
    /// and requests nothing.
    /// </summary>
    private void InitGuildRankList()
    {
		ClearGuildInfo();

		if( Singleton<AccountInfo>.instance.IsAccountTimeDominionMode() == true )
		{
			Utility.Game.MessageBoxDominionModeAccountTime( null );
			return;
		}

        // Forcing tab 7 makes the land tab handler request the first page of the league ranking.
        GuildLandSelectTab.ForceClickTab( 7 );
        LbGuildScoreTitle.text = Localization.Get("GuildVSScore");
    }

    /// <summary>
    /// Per-row callback given to the ranking protocol as GuildRankDele; each call shows the next
    /// pooled item in the rank grid with that guild's data.
    /// </summary>
    private void SetGuildRankInfo( string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint )
    {
        // The pool grows when the next index would run past its end: with 15 items and
        // ActiveGuildCount at 15, 15 > 14 adds 5 more, so index 15 exists. One row is added per
        // call, so growing by 5 is always enough.
        if( ActiveGuildCount > GuildList.Count - 1 )
        {
            PrecacheGuildList( 5 );
        }

        GuildList[ActiveGuildCount].gameObject.SetActive( true );
        GuildList[ActiveGuildCount].transform.parent = GuildRankGrid.transform;
        GuildList[ActiveGuildCount].SetData( this.gameObject, InUID, InName, InIconName, InPoint, MemberCount, MaxMemberCount, bIsAutoJoinFlag, InRank );
        ++ActiveGuildCount;
    }

    void AckSearchGuildRank( int iErrorCode )
    {
        if (iErrorCode == (int)Protocol.Result.Success)
        {
            PnDraggableRank.ResetPosition();
            GuildRankGrid.Reposition();
            PnDraggableRank.DisableSpring();
            PnDraggableRank.SetDragAmount( 0f, 0f, false );
        }
    }

    /// <summary>
    /// Moves one page forward or back and requests that range with the same rank type as the
    /// selected land tab. It does not set LandIndex or GuildRankDele; only the land tab handler
    /// assigns those.
    /// </summary>
    private void RequestRankList( bool bInNext )
    {
        // Next is allowed only when the current page is full: fewer than 15 rows means the last
        // page is already shown.
        if (bInNext == true &&
            ActiveGuildCount < SearchRange)
        {
            return;
        }

        // Back is refused when the step would go below zero: from RankRange 16 it goes to 1 and
        // requests ranks 1 to 15, and from 1 the value would be -14, so nothing happens.
        if (bInNext == false &&
            RankRange - SearchRange < 0)
        {
            return;
        }

        bNext = bInNext;

        if (bNext)
        {
            // Example: RankRange 1 becomes 16, so the request covers ranks 16 to 30.
            RankRange += SearchRange;
        }
        else
        {
            RankRange -= SearchRange;
        }

        // Any tab other than 7 asks for the guild tower ranking and tab 7 asks for the guild arena
        // league ranking; the two branches differ only in rankType.
        if (GuildLandSelectTab.SelectedTabIndex != 7)    // 혼돈의 영토가 아니라면
        {
            WebProtocol_RankingSearch dominionProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_RankingSearch ) );
            if (dominionProtocol != null)
            {
                // Rows are cleared only after a protocol object is obtained, so a failed lookup
                // leaves the current page on screen.
                ClearGuildInfo();
                dominionProtocol.rangeMin = RankRange;
                dominionProtocol.rangeMax = RankRange + SearchRange - 1;
                dominionProtocol.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
                dominionProtocol.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                dominionProtocol.Request(
                    AckSearchGuildRank,
                    AckSearchGuildRank
                    );
            }

        }
        else            // 혼돈의 영토 길드 랭킹 요청
        {
            WebProtocol_RankingSearch dominionProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_RankingSearch ) );
            if (dominionProtocol != null)
            {
                ClearGuildInfo();
                dominionProtocol.rangeMin = RankRange;
                dominionProtocol.rangeMax = RankRange + SearchRange - 1;
                dominionProtocol.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildArenaLeagueRank;
                dominionProtocol.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                dominionProtocol.Request(
                    AckSearchGuildRank,
                    AckSearchGuildRank
                    );
            }
        }
    }

    #endregion

    #region 길드 랭킹 - 길드 찾기 - 추천 길드
    
    /// <summary>
    /// Same pooling steps as SetGuildRankInfo, but the item is parented to the grid passed in; the
    /// pn argument is not used here.
    /// </summary>
    private void SetGuildItemInfo( string UID, string GuildName, string IconName, long GtdPoint, int Count, int MaxCount, bool bIsAutoJoinFlag, UIScrollView pn, UIGrid grid, int Rank )
    {
        if( ActiveGuildCount > GuildList.Count - 1)
        {
            PrecacheGuildList( 5 );
        }

        GuildList[ActiveGuildCount].gameObject.SetActive( true );
        GuildList[ActiveGuildCount].transform.parent = grid.transform;
        GuildList[ActiveGuildCount].SetData( this.gameObject, UID, GuildName, IconName, GtdPoint, Count, MaxCount, bIsAutoJoinFlag, Rank );
        ++ActiveGuildCount;

    }

    /// <summary>
    /// Resets the row count and hides every pooled item in every grid. The items keep their current
    /// parent until a setter reuses them.
    /// </summary>
    private void ClearGuildInfo()
    {
        ActiveGuildCount = 0;
        for (int i = 0; i < GuildList.Count; ++i)
        {
            GuildList[i].gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Names shorter than 2 characters get an error message and are not sent to the server.
    /// </summary>
    public void OnClickFindGuild()
    {
        if (LbInputFindGuildName.text.Length < 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                                                        MessageBoxType.MBT_Confirm,
                                                        Localization.Get("ErrorGuildFind"),
                                                        null, null, null, null,
                                                        TextAlignment.Center, 
                                                        "Sound_Ui_lobby_button_click" );
            return;
        }

        CantFindGuild.SetActive( false );

        // The protocol object is kept in a field because AckFindGuild reads its findGuilds list
        // when the response arrives.
        FindGuildProtocol = (WebProtocol_GuildFind)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildFind ) );
        if (FindGuildProtocol != null)
        {
            FindGuildProtocol.GuildLandIndex = Utility.Game.DOMINION_MODE_LAND_NONE;
            FindGuildProtocol.guildName = LbInputFindGuildName.text;
            FindGuildProtocol.Request(
                AckFindGuild,
                AckFindGuild
                );
        }
    }

    /// <summary>
    /// On success the old rows are replaced by one row per found guild in the find grid, and then
    /// the scroll view is reset to the top.
    /// </summary>
    void AckFindGuild( int iErrorCode )
    {
        if (iErrorCode == (int)Protocol.Result.Success)
        {
            if (FindGuildProtocol != null)
            {
                ClearGuildInfo();
                // If the list is empty, all rows stay hidden after the clear above.
                for (int i = 0; i < FindGuildProtocol.findGuilds.Count; ++i)
                {
                    SetGuildItemInfo( FindGuildProtocol.findGuilds[i].UID, FindGuildProtocol.findGuilds[i].Name, FindGuildProtocol.findGuilds[i].IconName, 
                                      FindGuildProtocol.findGuilds[i].GtdPoint, FindGuildProtocol.findGuilds[i].UserCount, FindGuildProtocol.findGuilds[i].MaxUserCount, 
                                      FindGuildProtocol.findGuilds[i].IsAutoJoinFlag, PnGuildFindDrag, GuildFindGrid, FindGuildProtocol.findGuilds[i].Rank );
                }

                PnGuildFindDrag.ResetPosition();
                GuildFindGrid.Reposition();
                PnGuildFindDrag.DisableSpring();
                PnGuildFindDrag.SetDragAmount( 0f, 0f, false );
                // The result list is emptied after use, so a later response does not show these
                // guilds again.
                FindGuildProtocol.findGuilds.Clear();
            }
        }
    }
        
    /// <summary>
    /// Stops a running spinner, clears the rows and sends the slider's auto-join state as the
    /// filter; SetRecGuildInfo is registered to add a row for each guild in the response.
    /// </summary>
    private void RequestRecommendedGuildList()
    {        
        // Stopping by name works because the coroutine is always started with the string overload
        // of StartCoroutine.
        StopCoroutine( "WorkingServerRequest" );

        ClearGuildInfo();
        ActiveGuildCount = 0;

        WebProtocol_RecommendedGuildList recProtocol = (WebProtocol_RecommendedGuildList)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_RecommendedGuildList ) );
        if (recProtocol != null)
        {
            recProtocol.GuildLandIndex = Utility.Game.DOMINION_MODE_LAND_NONE;
            recProtocol.isAutoJoinFlag = SoRecommendGuildFlag.CheckState;
            recProtocol.GuildInfoDele = SetRecGuildInfo;
            recProtocol.Request(
                AckRecommendedGuildList,
                AckRecommendedGuildList
                );
        }
    }

    /// <summary>
    /// Refreshing is allowed only after the interval set by AccountInfo; clicks before that are
    /// ignored.
    /// </summary>
    public void OnClickFindGuildList()
    {
        if (Singleton<AccountInfo>.instance.IsRefreshTimeRecGuildList() == true)
        {
            RequestRecommendedGuildList();
        }
    }

    /// <summary>
    /// Per-row callback for the recommended list; it uses the same pool-growth rule as the other
    /// setters, with the recommended grid as parent.
    /// </summary>
    private void SetRecGuildInfo( string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint )
    {
        if (ActiveGuildCount > GuildList.Count - 1)
        {
            PrecacheGuildList( 5 );
        }

        GuildList[ActiveGuildCount].gameObject.SetActive( true );
        GuildList[ActiveGuildCount].transform.parent = RecGuildGrid.transform;
        GuildList[ActiveGuildCount].SetData( this.gameObject, InUID, InName, InIconName, InPoint, MemberCount, MaxMemberCount, bIsAutoJoinFlag, InRank );
        ++ActiveGuildCount;

    }

    /// <summary>
    /// The spinner starts on every response, including errors, while the scroll reset runs only on
    /// success.
    /// </summary>
    void AckRecommendedGuildList( int iErrorCode )
    {
        StartCoroutine( "WorkingServerRequest" );

        if (iErrorCode == (int)Protocol.Result.Success)
        {
            PnRecGuildDrag.ResetPosition();
            RecGuildGrid.Reposition();
            PnRecGuildDrag.DisableSpring();
            PnRecGuildDrag.SetDragAmount( 0f, 0f, false );
        }
    }

    /// <summary>
    /// Only flips the slider; the new value is sent with the next recommended request and saved
    /// when the panel closes.
    /// </summary>
    public void OnClickRecommendationGuild()
    {
        SoRecommendGuildFlag.CheckState = !SoRecommendGuildFlag.CheckState;
    }

    /// <summary>
    /// Replays the rotation tween once every 0.9 seconds, MaxRecGuildListSec times, and then leaves
    /// it reset; with a value of 5 it runs for about 4.5 seconds.
    /// </summary>
    private IEnumerator WorkingServerRequest()
    {
        for (int i = 0; i < Singleton<AccountInfo>.instance.MaxRecGuildListSec; ++i)
        {
            TwServerRequestReady.ResetToBeginning();
            TwServerRequestReady.PlayForward();

            if (i < Singleton<AccountInfo>.instance.MaxRecGuildListSec)
            {
                yield return new WaitForSeconds( 0.9f );
            }
        }
        TwServerRequestReady.ResetToBeginning();
    }
    

    #endregion

    /// <summary>
    /// Called from OnEnable each time the screen opens; it sets the first-entry flag before
    /// selecting MyGuild so that a player without a guild is sent to the recommended list.
    /// </summary>
    public void InitGuildDisplay()
    {
        bChkFirstEnter = true;
        GuildTabs.ForceClickTab( (int)EGuildUITab.MyGuild );
    }

    public void OnClickRankNext()
    {
        RequestRankList( true );
    }

    public void OnClickRankPrev()
    {
        RequestRankList( false );
    }

    /// <summary>
    /// Called by the land tab bar; it starts ranking paging again at rank 1 and registers
    /// SetGuildRankInfo as the row callback for the selected tab.
    /// </summary>
    public void OnClickGuildRankLandTab( int TabIdx, int OldTabIdx )
    {
        if (bInitUI == false || gameObject.activeSelf == false)
        {
            return;
        }

        ClearGuildInfo();

        if( TabIdx != 7 )
        {
            // The reward button's visibility tracks which score title is shown, so the title and
            // button change only when switching between tower and league tabs.
            if (BtGuildLeagueReward.gameObject.activeSelf == true)
            {
                LbGuildScoreTitle.text = Localization.Get( "GuildTowerScore" );
                BtGuildLeagueReward.gameObject.SetActive(false);
            }
            WebProtocol_RankingSearch tServerProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
            if (tServerProtocol != null)
            {
                tServerProtocol.GuildRankDele = SetGuildRankInfo;
                bNext = true;
                // Each land switch restarts at rank 1, so the first request covers ranks 1 to 15.
                RankRange = 1;
                tServerProtocol.rangeMin = RankRange;
                tServerProtocol.rangeMax = RankRange + SearchRange - 1;
                tServerProtocol.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
                tServerProtocol.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                // Tab indices are zero-based and land numbers start at 1: tab 0 asks for land 1,
                // and tab 6 for land 7.
                tServerProtocol.LandIndex = (int)(TabIdx + 1);
                tServerProtocol.Request(
                    AckSearchGuildRank,
                    AckSearchGuildRank
                );
            }
        }
        else
        {
            // Tab 7 shows the league reward button and the VS score title, and sends LandIndex 0
            // with the arena league rank type.
            if (BtGuildLeagueReward.gameObject.activeSelf == false)
            {
                LbGuildScoreTitle.text = Localization.Get("GuildVSScore");
                BtGuildLeagueReward.gameObject.SetActive(true);
            }
            WebProtocol_RankingSearch tServerProtocol = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
            if (tServerProtocol != null)
            {
                tServerProtocol.GuildRankDele = SetGuildRankInfo;
                bNext = true;
                RankRange = 1;
                tServerProtocol.rangeMin = RankRange;
                tServerProtocol.rangeMax = RankRange + SearchRange - 1;
                tServerProtocol.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildArenaLeagueRank;
                tServerProtocol.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                tServerProtocol.LandIndex = 0;
                tServerProtocol.Request(
                    AckSearchGuildRank,
                    AckSearchGuildRank
                );
            }
        }
        
    }

    /// <summary>
    /// Opens the champion league gift popup with no callback.
    /// </summary>
    public void OnClick_GuildChampLeagueGift()
    {
        Singleton_PrefabUI<PopupUI_GuildChampLeagueGift>.instance.OpenWindow( null );
    }
}
