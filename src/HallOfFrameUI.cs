/*
 * Drives a ranking screen with a Personal and a Guild tab, each offering sub-rankings in a popup
 * list and shown in scrolling panels twenty rows per page. A tab click fills the sub-menu, and
 * sub-menu or land changes switch the visible title group and panel through UpdateMenuTitleGroup.
 * UpdateSubPersonalRank or UpdateSubGuildRank then configure the one shared
 * WebProtocol_RankingSearch object and send it. The ack handlers bind the received rows to a
 * panel; guild rows are first appended to local lists by the NotifyAdd callbacks. Selected tab,
 * sub-tab, land and page are static, so they outlast a close and reopen, and several handlers do
 * nothing until OpenUI has run InitUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HallOfFrameUI : MainUIParent
{
	// enum
	private enum ERankTab : int
	{
		/// <summary>
		/// Values are tab indices: OnClickRankSet casts the clicked index straight to this enum, so
		/// 0 is Personal and 1 is Guild.
		/// </summary>
		Personal,
		Guild,
	}
	/// <summary>
	/// Order must match PersonalRankTabNames, because OnChangeLeagueRankSelection casts a menu
	/// index to this enum and OnClickRankSet uses the enum to index the menu items.
	/// </summary>
	private enum EPersonalRankTab : int
	{
		ChampLeague_Pre,
		ChampLeague_Total,
		DominionMode_Pre,
		DominionMode_Total,
		TowerDefence_Pre,
		TowerDefence_Total,
	}
	
	/// <summary>
	/// Order must match GuildRankTabNames for the same index-to-enum mapping used by the personal
	/// sub-tabs.
	/// </summary>
	private enum EGuildRankTab : int
	{
		ChampLeague_Pre,
		DominionMode_Pre,
		GuildVS_Pre,
		Guild_Total,
	}

	// control
	private UIButton_Tab	RankTab;

	// state
	static private ERankTab			currentRankTab			= ERankTab.Personal;
	/// <summary>
	/// These static fields survive closing and reopening the screen, so the last sub-tabs, land and
	/// page come back; currentLandIndex is 1-based and currentPageNum starts at 1.
	/// </summary>
	static private EPersonalRankTab	currentPersonalRankTab	= EPersonalRankTab.ChampLeague_Pre;
	static private EGuildRankTab	currentGuildRankTab		= EGuildRankTab.ChampLeague_Pre;
	static private byte				currentLandIndex	= 1;
	static private int				currentPageNum		= 1;
	/// <summary>
	/// Entries become popup items and are matched back by their text, so each must be unique within
	/// its array.
	/// </summary>
	readonly private string[]		PersonalRankTabNames	= {
															"ChampLeaguePreRank",
															"ChampLeagueTotalRank",
															"DominionModePreRank",
															"DominionModeTotalRank",
															"TowerDefenceModePreRank",
															"TowerDefenceModeTotalRank"
	};
	readonly private string[]		GuildRankTabNames		= { 
															"ChampLeaguePreRank",
															"DominionModePreRank",
															"GuildVSPreRank",
															"GuildTotalRank"
	};
	
	/// <summary>
	/// Rows per page; CalcPageNum turns page 2 into ranks 21 to 40.
	/// </summary>
	readonly private int			DEFINE_RANK_SEARCH_RANGE = 20;
	
	private FriendVisitUI	VisitUI;
	
	private GameObject	UserRankTitleGroup;
	private GameObject	GuildRankTitleGroup;
	private GameObject	DominionModeUserRankTitleGroup;
	private GameObject	GuildTotalRankTtileGroup;
	private GameObject	GuildVSTitleGroup;
	private GameObject	DominionModeGuildRankTitleGroup;
	
	private	UIPopupList		PmLandSelectMenu;	// 지역 선택 메뉴
	private	UILabel			LbLandSelectMenuTitle;	// 지역 선택 메뉴 타이틀 출력용 레이블
	private	UIPopupList		PmRankSelectMenu;	// 지역 세부 메뉴
	private UIToggle		ChkMyInfoOption;	// 내길드 순위 확인
	private	UILabel			LbMyInfoOption;	// 내길드 순위 확인 타이틀 출력용 레이블
	private	UILabel			LbPersonalRankBossName;	// 개인 랭킹의 정복 지역의 보스명 출력용 레이블

	private	UILabel			LbSearchTitle;	// 검색어 타이틀 출력용 레이블
	private UIInput			SearchNameInputBox;	// 닉네임 입력용 창
	private	UILabel			LbSearchName;	// 닉네임 표시
	private List<GuildRankInfo>		GuildRankInfoList = new List<GuildRankInfo>();
	private List<GuildVSInfo>		GuildVSInfoList = new List<GuildVSInfo>();
	
	private UIDraggablePanelEx	PnDragGuildRank;
	private	UIDraggablePanelEx	PnDragUserRank;
	private	UIDraggablePanelEx	PnDragMedalRank;
	private UIDraggablePanelEx	PnDragGuildVSRank;
	
	/// <summary>
	/// Reused buffer for guild detail requests: NotifyClickVisitGuild sets its UID, and
	/// SetActiveGuildVisit passes it to the guild popup.
	/// </summary>
	private GuildInfo				gRecvGuildInfo;

	[HideInInspector]
	public	GameObject		cachedGameObject	= null;

	private bool			bInitUI				= false;
	/// <summary>
	/// True while name-search results are shown; it blocks paging and stops the ack handlers from
	/// stepping the page back on an empty result.
	/// </summary>
	private	bool			bIsSearchOptionFlag = false;

	/// <summary>
	/// One protocol object serves every request, so SearchName, LandIndex and rankType carry over
	/// between requests unless overwritten.
	/// </summary>
	private	WebProtocol_RankingSearch		ptcRankSearch	= null;	// 검색 및 페이지 출력용 프로토콜
	/// <summary>
	/// Time of the last successful rank ack; IsRefreshRankSearch measures against it.
	/// </summary>
	public	DateTime						RefreshRankSearch = new DateTime();		// 일정 시간 이전 검색 방지용
	
	void Awake()
	{
		cachedGameObject	= gameObject;
		
		// False here makes the first OpenUI call InitUI to look up the child controls.
		bInitUI				= false;
	}
	
	void InitUI()
	{
		// All lookups use fixed child paths; if a child is renamed, FindChild returns null and the
		// chained GetComponent call throws.
		RankTab	= transform.FindChild("GuildAnchor_Center/RankTabSet").GetComponent<UIButton_Tab>();
		RankTab.Init(0, false);

		Transform	tForm	= transform.FindChild("GuildAnchor_Center/PN_RankSet");
		UserRankTitleGroup	= tForm.FindChild("SP_ListTitle/UserRankTitleGroup").gameObject;
		GuildRankTitleGroup	= tForm.FindChild("SP_ListTitle/GuildRankTitleGroup").gameObject;
		DominionModeUserRankTitleGroup	= tForm.FindChild("SP_ListTitle/DominonModeUserRankTitleGroup").gameObject;
		GuildTotalRankTtileGroup	= tForm.FindChild("SP_ListTitle/GuildTotalRankTitleGroup").gameObject;
		GuildVSTitleGroup	= tForm.FindChild("SP_ListTitle/GuildVSTitleGroup").gameObject;
		DominionModeGuildRankTitleGroup	= tForm.FindChild("SP_ListTitle/DominonModeGuildRankTitleGroup").gameObject;
		
		LbPersonalRankBossName	= DominionModeUserRankTitleGroup.transform.FindChild("LB_BossName").GetComponent<UILabel>();
		// The boss name stays hidden until AckPearsonalRankSearch finds a boss for a dominion
		// result.
		LbPersonalRankBossName.cachedGameObject.SetActive(false);
		
		// 필요한 컨트롤 미리 검색
		// 지역 선택 메뉴
		PmLandSelectMenu			= tForm.FindChild("PopupList_LandSelect").GetComponent<UIPopupList>();
		LbLandSelectMenuTitle		= PmLandSelectMenu.transform.FindChild("Label").GetComponent<UILabel>();
		PmRankSelectMenu			= tForm.FindChild("PopupList_SelectLeagueRank").GetComponent<UIPopupList>();
		ChkMyInfoOption				= tForm.FindChild("BtMyInfo").GetComponent<UIToggle>();
		LbMyInfoOption				= tForm.FindChild("BtMyInfo/Label").GetComponent<UILabel>();
		
		// 지역 선택 메뉴 리스트 초기화
		for ( int iLoop = 0; iLoop < Utility.Game.DOMINION_MODE_LAND_MAX; ++iLoop )
		{
			// The shared builder is emptied before each item; the format gets iLoop + 1, so popup
			// item i stands for land index i + 1.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat( Localization.Get("DominionModeOrder"), (iLoop + 1));
			
			PmLandSelectMenu.AddItem(Utility.Game.stringBuilder.ToString());
		}
		
		// 출력 문자열 버퍼 해제
		Utility.Game.stringBuilder.Length = 0;
		
		// 닉네임 입력 관련
		LbSearchTitle			= tForm.FindChild("SearchGroup/Label").GetComponent<UILabel>();
		SearchNameInputBox		= tForm.FindChild("SearchGroup/Input_FindGuildName").GetComponent<UIInput>();
		LbSearchName			= SearchNameInputBox.transform.FindChild("LB_InputFindGuildName").GetComponent<UILabel>();
		
		// 리스트 출력 영역
		PnDragGuildRank			= tForm.FindChild("PN_GuildRankList").GetComponent<UIDraggablePanelEx>();
		PnDragUserRank			= tForm.FindChild("PN_UserRankList").GetComponent<UIDraggablePanelEx>();
		PnDragMedalRank			= tForm.FindChild("PN_MedalRankList").GetComponent<UIDraggablePanelEx>();
		PnDragGuildVSRank		= tForm.FindChild("PN_GuildVSRankList").GetComponent<UIDraggablePanelEx>();
		
		// 네트워크 프로토콜 미리 준비
		ptcRankSearch	= Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		
		bInitUI			= true;
	}
	
	public void OpenUI()
	{
		if ( bInitUI == false )
		{
			InitUI();
		}

		// Drops any search name left from the previous session so the first list is unfiltered.
		ptcRankSearch.SearchName	= string.Empty;
		
		Camera uiCamera			= GameObject.Find("UICamera").GetComponent<Camera>();
		VisitUI					= uiCamera.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
		
		// Rebuilds the rank range from the static page number kept since the last opening.
		CalcPageNum();

		UpdateMyInfoOption();
	
		// Replaces the last-ack time left from the previous session.
		RefreshRankSearch	= Utility.Game.DEFAULT_DATE_TIME;
		SearchNameInputBox.value = string.Empty;
		bIsSearchOptionFlag	= false;

		// Selects tab 0, which maps to ERankTab.Personal.
		RankTab.ForceClickTab( 0 );

			
		// 델리게이트 초기화
		UIUserRankItem.NotifyVisit	= NotifyClickVisitUser;
		UIMedalRankItem.NotifyVisit	= NotifyClickVisitGuild;
		UIGuildInfoItem.NotifyVisit	= NotifyClickVisitGuild;
	}
	public override void OnCloseUI()
	{
		// Clearing the popup matters: OnClickRankSet skips rebuilding when the same tab's popup
		// still has items, so an empty popup lets the next opening refill it.
		ptcRankSearch.SearchName	= string.Empty;
		UIUserRankItem.NotifyVisit = null;
		UIMedalRankItem.NotifyVisit = null;
		UIGuildInfoItem.NotifyVisit = null;
		VisitUI = null;
		
		PmRankSelectMenu.Clear();
		
		cachedGameObject.SetActive(false);
	}
	
	void CalcPageNum()
	{
		// Example: page 3 gives rangeMin (3 - 1) * 20 + 1 = 41 and rangeMax 41 + 19 = 60.
		ptcRankSearch.pageNum	= currentPageNum;
		ptcRankSearch.rangeMin	= (currentPageNum - 1) * DEFINE_RANK_SEARCH_RANGE + 1;
		ptcRankSearch.rangeMax	= ptcRankSearch.rangeMin + (DEFINE_RANK_SEARCH_RANGE - 1);
	}
	
	public bool IsRefreshRankSearch()
	{
		// True only once more than half a second has passed since RefreshRankSearch, e.g. 0.3 s
		// after the last successful ack gives false and 0.6 s gives true; failed acks leave the
		// stamp alone.
		TimeSpan	ts	= DateTime.Now.Subtract( RefreshRankSearch );
		if ( ts.TotalSeconds > 0.5f ) return true;
		
		return false;
	}
	
	private void RequestRankSearch( bool bNext )
	{
		// A click within half a second of the last success is dropped before the page number
		// changes.
		if ( IsRefreshRankSearch() == false ) return;
		
		// 페이지 출력용 값 계산
		currentPageNum		= bNext ? ( currentPageNum + 1 ) : ( ( Mathf.Max( 1, currentPageNum - 1 ) ) );
		CalcPageNum();
		
		if ( currentRankTab == ERankTab.Personal )
		{
			// 검색 문자열 계산
			if ( ChkMyInfoOption.value )
				ptcRankSearch.SearchName	= Singleton<AccountInfo>.instance.Account.NickName;

			// Success and failure both reach the same handler, which checks the error code itself.
			ptcRankSearch.Request( new OnAckDelegate( AckPearsonalRankSearch ), new OnAckDelegate( AckPearsonalRankSearch ) );
		}
		else if ( currentRankTab == ERankTab.Guild )
		{
			// Guild rows arrive through the NotifyAdd callbacks, which append, so the active
			// sub-tab's list is emptied before the next page is asked for.
			if ( currentGuildRankTab != EGuildRankTab.GuildVS_Pre )
				GuildRankInfoList.Clear();
			else
				GuildVSInfoList.Clear();
	
			// 검색 문자열 계산
			if ( ChkMyInfoOption.value && Singleton<AccountInfo>.instance.Account.HasGuild() )
				ptcRankSearch.SearchName	= Singleton<AccountInfo>.instance.Guild.Name;

			ptcRankSearch.Request( new OnAckDelegate( AckGuildRankSearch ), new OnAckDelegate( AckGuildRankSearch ) );
		}
	}
	
	private void UpdateMyInfoOption()
	{
		int MyInfoOption	= 0;
		// The option is saved in PlayerPrefs as an int, 1 meaning on; a missing key is created as
		// 0.
		if ( PlayerPrefs.HasKey( "HallOfFrame_MyInfoOption" ) )
			MyInfoOption	= PlayerPrefs.GetInt( "HallOfFrame_MyInfoOption" );
		else
			PlayerPrefs.SetInt( "HallOfFrame_MyInfoOption", 0 );

		if ( MyInfoOption == 1 )
		{
			ChkMyInfoOption.value	= true;
		}
		else
		{
			// Turning the option off also drops the search name, so the next request is not
			// filtered to the player.
			ptcRankSearch.SearchName	= string.Empty;
			ChkMyInfoOption.value		= false;
		}
	}
	
	private void OnClickRankSet( int TabIdx, int OldTabIdx )
	{		
		// Tab events are ignored before InitUI or while the screen object is inactive.
		if ( bInitUI == false ) return;
		if ( cachedGameObject.activeSelf == false ) return;
		
		// Re-clicking the current tab does nothing while its sub-menu is filled; an empty popup,
		// as after OnCloseUI, forces a rebuild.
		if ( TabIdx == (int)currentRankTab )
		{
			if ( PmRankSelectMenu.items.Count > 0 )
				return;
		}

		bIsSearchOptionFlag	= false;
		PmRankSelectMenu.Clear();

		currentRankTab	= (ERankTab)TabIdx;
		switch ( currentRankTab )
		{
			case ERankTab.Personal:
				for ( int iLoop = 0; iLoop < PersonalRankTabNames.Length; ++iLoop )
				{
					PmRankSelectMenu.AddItem(PersonalRankTabNames[iLoop]);
				}
				
				// Selects the remembered sub-tab by index, which relies on the enum order matching
				// the names just added.
				PmRankSelectMenu.value	= PmRankSelectMenu.items[(int)currentPersonalRankTab];
				break;
			case ERankTab.Guild:
				for ( int iLoop = 0; iLoop < GuildRankTabNames.Length; ++iLoop )
				{
					PmRankSelectMenu.AddItem( GuildRankTabNames[iLoop] );
				}
				
				PmRankSelectMenu.value	= PmRankSelectMenu.items[(int)currentGuildRankTab];
				break;
		}
	}
	
	private void NotifyUpdateGuildRank( UIListItem item, int index )
	{
		// The panel builds rows on demand; index points into GuildRankInfoList, whose count the
		// ack gave to PnDragGuildRank.Init.
		UIGuildInfoItem	Hire	= item.Target.GetComponent<UIGuildInfoItem>();
		if ( null != Hire )
		{
			Hire.SetData( gameObject, GuildRankInfoList[index].uID, GuildRankInfoList[index].GuildName,
			              GuildRankInfoList[index].GuildMark, GuildRankInfoList[index].TowerPoint, (int)GuildRankInfoList[index].CurMemberCount,
			              (int)GuildRankInfoList[index].MaxMemberCount, GuildRankInfoList[index].bAutoJoinFlag,
			              GuildRankInfoList[index].Rank );
		}
	}
	private void NotifyCreateGuildRank( UIListItem item )
	{
		UIGuildInfoItem	Item	= item.Target.GetComponent<UIGuildInfoItem>();
		if ( null != Item )
		{
			Item.Init();
		}
	}
	
	private void NotifyUpdateUserRank( UIListItem item, int index )
	{
		UIUserRankItem	uri	= item.Target.GetComponent<UIUserRankItem>();
		if ( null != uri )
		{
			UserRankInfo	ri	= ptcRankSearch.RankList[index];
			
			string	ResIconName	= string.Empty;
			// The icon comes from the row's resource index; an unknown index leaves the icon name
			// empty.
			ResCreature ResTempInfo = ResouceManager.instance.GetRes( ri.ResIndex );
			
			
			if ( ResTempInfo != null )
			{
				ResIconName = ResTempInfo.IconName;
			}
			
			uri.SetData( ri.UID, ri.NickName, ri.Level, ri.GuildName, ri.Point, ri.GuildMark, ri.ArenaGrade, ResIconName, ri.Rank );
		}
	}
	
	private void NotifyCreateUserRank( UIListItem item )
	{
		UIUserRankItem	uri	= item.Target.GetComponent<UIUserRankItem>();
		
		if ( uri != null )
		{
			uri.Init();
		}
	}
	
	private void NotifyUpdateMedalRank( UIListItem item, int index )
	{
		UIMedalRankItem	mri	= item.Target.GetComponent<UIMedalRankItem>();
		
		if ( null != mri )
		{
			// Medal rows read the six trophy counts that NotifyAddGuildRankMedal stored.
			mri.SetData( GuildRankInfoList[index].uID, GuildRankInfoList[index].GuildName, GuildRankInfoList[index].GuildMark,
			             GuildRankInfoList[index].Rank, GuildRankInfoList[index].Trophy1, GuildRankInfoList[index].Trophy2, GuildRankInfoList[index].Trophy3, GuildRankInfoList[index].Trophy4, GuildRankInfoList[index].Trophy5, GuildRankInfoList[index].Trophy6 );
		}
	}
	private void NotifyCreateMedalRank( UIListItem item )
	{
		UIMedalRankItem	Item	= item.Target.GetComponent<UIMedalRankItem>();
		if ( null != Item )
		{
			Item.Init();
		}
	}
	
	private void NotifyUpdateGuildVSRank( UIListItem item, int index )
	{
		UIGuildVSlRankItem	mri	= item.Target.GetComponent<UIGuildVSlRankItem>();
		
		if ( null != mri )
		{
			// Each VS row pairs two guilds, with UID, name, mark, point, rank and per value for
			// each side.
			mri.SetData( GuildVSInfoList[index].GuildUID1, GuildVSInfoList[index].GuildName1, GuildVSInfoList[index].GuildMark1,
			             GuildVSInfoList[index].GuildPoint1, GuildVSInfoList[index].GuildRank1, GuildVSInfoList[index].GuildRankPer1,
						 GuildVSInfoList[index].GuildUID2, GuildVSInfoList[index].GuildName2, GuildVSInfoList[index].GuildMark2,
						 GuildVSInfoList[index].GuildPoint2, GuildVSInfoList[index].GuildRank2, GuildVSInfoList[index].GuildRankPer2 );
		}
	}
	private void NotifyCreateGuildVSRank( UIListItem item )
	{
		UIGuildVSlRankItem	Item	= item.Target.GetComponent<UIGuildVSlRankItem>();
		if ( null != Item )
		{
			Item.Init();
		}
	}
	
	private void NotifyClickVisitUser( int index )
	{
		// Only user rows can be visited, so clicks are ignored unless the Personal tab is active.
		if ( currentRankTab != ERankTab.Personal ) return;
		
		VisitUI.ActiveFriendVisitUI( ptcRankSearch.RankList[index].UID, ptcRankSearch.RankList[index].NickName, null );
	}
	
	private void NotifyClickVisitGuild( int index )
	{
		// 길드 상세 정보 요청 프로토콜 호출
		
		WebProtocol_GuildGetInfo	ptcGuildGetInfo = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGetInfo)) as WebProtocol_GuildGetInfo;
		if ( ptcGuildGetInfo != null )
		{
			// gRecvGuildInfo is created once and reused; only its UID is set here, and the same
			// object is given to the protocol as gInfo.
			if ( gRecvGuildInfo == null ) gRecvGuildInfo = new GuildInfo();
			ptcGuildGetInfo.gInfo	= gRecvGuildInfo;
			// Guild list rows and medal list rows both route here, and both keep their rows in
			// GuildRankInfoList, so the index fits either.
			gRecvGuildInfo.UID		= GuildRankInfoList[index].uID;
			
			// The first handler is empty; the screen change happens only in AckGuildGetUserInfo.
			ptcGuildGetInfo.Request( new OnAckDelegate( AckGuildGetInfo ), new OnAckDelegate( AckGuildGetUserInfo ) );
		}
	}
	
	private void AckGuildGetInfo( int iErrorCode )
	{

	}

	private void AckGuildGetUserInfo( int iErrorCode )
	{
		if ( iErrorCode == 0 )
		{
			MainLobbyController	MLController	= GameObject.Find( "MainLobbyController" ).GetComponent<MainLobbyController>();
			// SetActiveGuildVisit is handed to the screen changer as the show or hide callback for
			// the guild-visit state.
			MLController.screenChanger.PushUItack( SetActiveGuildVisit, ScreenChanger.ECurrentUIState.FriendVisitGuild, 0.2f, 0.05f );
		}
	}

	private void SetActiveGuildVisit( bool b )
	{
		if ( b )
		{
			// Opens the guild popup on the received info in visitor mode, then replaces the top
			// bar title with the guild-visit text.
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.OpenWindow( gRecvGuildInfo );
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildUserData();
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.SetGuildVisiterState( true );

			Camera	uiCamera			= GameObject.Find("UICamera").GetComponent<Camera>();
			Transform TopUserInfoUI		= uiCamera.transform.FindChild("TopUserInfoUI");
            UILabel Lb_ModeTitle		= TopUserInfoUI.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();	//상단 타이틀 표시
            Lb_ModeTitle.text			= Localization.Get( "UIFriendVisitGuild" );
		}
		else
		{
			Singleton_PrefabUI<PopupUI_GuildInfo>.instance.CloseWindow( true );
		}
	}

	// 하위 리그 선택의 이벤트 발생자
	public void OnChangeLeagueRankSelection()
	{
		if ( bInitUI == false ) return;
		if ( cachedGameObject.activeSelf == false ) return;
		
		// The popup gives only the selected text, so its index is found by matching against the
		// items; the first match wins.
		for ( int iLoop = 0; iLoop < PmRankSelectMenu.items.Count; ++iLoop )
		{
			if ( String.Compare( PmRankSelectMenu.items[iLoop], PmRankSelectMenu.value ) == 0 )
			{
				if ( currentRankTab == ERankTab.Personal )
				{
					if ( (int)currentPersonalRankTab != iLoop )
					{
						// The index becomes the sub-tab; then the title group is switched and the
						// list is requested again from page 1.
						currentPersonalRankTab	= (EPersonalRankTab)iLoop;
					}

					// 메뉴 타이틀 그룹 변경
					UpdateMenuTitleGroup();

					// 메뉴 데이터 다시 출력
					UpdateSubPersonalRank(true);
				}
				else
				{
					if ( (int)currentGuildRankTab != iLoop )
					{
						currentGuildRankTab		= (EGuildRankTab)iLoop;
					}

					// 메뉴 타이틀 그룹 변경
					UpdateMenuTitleGroup();

					// 메뉴 데이터 다시 출력
					UpdateSubGuildRank(true);
				}

				break;
			}
		}
	}
	
	// 지역 선택 메뉴 선택의 이벤트 발생자
	public void OnChangeLandSelection()
	{
		if ( bInitUI == false ) return;
		if ( cachedGameObject.activeSelf == false ) return;
		
		// Picking a land ends any name search, which re-enables paging.
		bIsSearchOptionFlag	= false;
		for ( int iLoop = 0; iLoop < PmLandSelectMenu.items.Count; ++iLoop )
		{
			if ( String.Compare( PmLandSelectMenu.items[iLoop], PmLandSelectMenu.value ) == 0 )
			{
				// Popup items are 0-based and land indices 1-based: the third item selects land 3.
				byte	nextLandIndex	= (byte)(iLoop + 1);
				// Re-picking the same land refreshes without resetting the page.
				if ( currentLandIndex == nextLandIndex )
				{
					// 전에 선택된 동일 지역을 선택하면 그냥 갱신
					if ( currentRankTab == ERankTab.Personal )
					{
						UpdateSubPersonalRank(false);
					}
					else
					{
						UpdateSubGuildRank(false);
					}

					return;
				}
				// If no item matches the value, the loop ends with currentLandIndex unchanged and
				// the list still reloads from page 1.
				currentLandIndex	= nextLandIndex;
				break;
			}
		}

		// 새로 지역을 선택했으면 다시 갱신
		if ( currentRankTab == ERankTab.Personal )
		{
			UpdateSubPersonalRank(true);
		}
		else
		{
			UpdateSubGuildRank(true);
		}
	}

	public void OnClickRankPrev()
	{
		// 자기길드 순위 보기 체크중에는 동작 불능
		if ( ChkMyInfoOption.value ) return;
		// Paging is off while the my-info option is on or name-search results are shown.
		if ( bIsSearchOptionFlag ) return;
		
		RequestRankSearch(false);
	}
	public void OnClickRankNext()
	{
		// 자기길드 순위 보기 체크중에는 동작 불능
		if ( ChkMyInfoOption.value ) return;
		if ( bIsSearchOptionFlag ) return;
		
		RequestRankSearch(true);
	}

	public void OnClickMyInfoOption()
	{
		// Only the saved value flips between 0 and 1 here; reloading happens in
		// OnToggleMyInfoOption.
		int MyInfoOption	= PlayerPrefs.GetInt( "HallOfFrame_MyInfoOption" );
		if ( MyInfoOption == 1 )
		{
			PlayerPrefs.SetInt( "HallOfFrame_MyInfoOption", 0 );
		}
		else
		{
			PlayerPrefs.SetInt( "HallOfFrame_MyInfoOption", 1 );
		}
	}
	
	public void OnToggleMyInfoOption()
	{
		// Reloads the current list keeping the page; the UpdateSub methods read ChkMyInfoOption to
		// choose the search name.
		if ( bInitUI == false ) return;
		
		// 목록 재 구성
		if ( currentRankTab == ERankTab.Personal )
		{
			UpdateSubPersonalRank(false);
		}
		else
		{
			UpdateSubGuildRank(false);
		}
	}
	
	public void OnClickSearch()
	{
		if ( IsRefreshRankSearch() == false ) return;
		
		// Empty text and the literal "..." start no search.
		if ( LbSearchName.text.Length <= 0 ) return;
		if ( String.Compare( LbSearchName.text, "..." ) == 0 ) return;

		ptcRankSearch.SearchName	= LbSearchName.text;
		// The input box is cleared, but the name stays in ptcRankSearch.SearchName for later
		// requests until something clears it.
		SearchNameInputBox.value	= string.Empty;

		// 목록 재 구성
		if ( currentRankTab == ERankTab.Personal )
		{
			UpdateSubPersonalRank(false);
		}
		else
		{
			UpdateSubGuildRank(false);
		}

		// Set after the request call because UpdateSubPersonalRank and UpdateSubGuildRank reset
		// the flag to false.
		bIsSearchOptionFlag		= true;
	}

	private void NotifyAddGuildRank( string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag,
                                     string InName, string InIconName, int InRank, long InPoint )
	{
		// Registered as GuildRankDele in UpdateSubGuildRank; each call appends one row, so the
		// list must be cleared before a new request.
		GuildRankInfo	info	= new GuildRankInfo();

		info.GuildName			= InName;
		info.GuildMark			= InIconName;
		info.uID				= InUID;
		info.Rank				= InRank;
		info.TowerPoint			= InPoint;
		// Member counts are stored as bytes, so values above 255 wrap, e.g. 300 becomes 44.
		info.CurMemberCount		= (byte)MemberCount;
		info.MaxMemberCount		= (byte)MaxMemberCount;
		info.bAutoJoinFlag		= bIsAutoJoinFlag;
		
		GuildRankInfoList.Add( info );
	}

	private void NotifyAddGuildRankMedal( string InUID, string InName, string InIconName, int InRank,
										  int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6 )
	{
		// Registered as GuildMedalDele for Guild_Total; it fills the same GuildRankInfoList, but
		// only the trophy fields matter to medal rows.
		GuildRankInfo	info	= new GuildRankInfo();
		
		info.GuildName			= InName;
		info.GuildMark			= InIconName;
		info.uID				= InUID;
		info.Rank				= InRank;
		info.Trophy1			= trophy1;
		info.Trophy2			= trophy2;
		info.Trophy3			= trophy3;
		info.Trophy4			= trophy4;
		info.Trophy5			= trophy5;
		info.Trophy6			= trophy6;
		
		GuildRankInfoList.Add( info );
	}

	private void NotifyAddGuildVSInfo( string InUID1, string InGuildName1, string InIconName1, int InPoint1, int InRank1, int InPer1,
									   string InUID2, string InGuildName2, string InIconName2, int InPoint2, int InRank2, int InPer2 )
	{
		// Registered as GuildVSInfoDele for GuildVS_Pre; rows go to GuildVSInfoList, not
		// GuildRankInfoList.
		GuildVSInfo	info	= new GuildVSInfo();
		
		info.GuildName1 		= InGuildName1;
		info.GuildMark1			= InIconName1;
		info.GuildUID1			= InUID1;
		info.GuildRank1			= InRank1;
		info.GuildPoint1		= InPoint1;
		info.GuildRankPer1		= InPer1;
		
		info.GuildName2 		= InGuildName2;
		info.GuildMark2			= InIconName2;
		info.GuildUID2			= InUID2;
		info.GuildRank2			= InRank2;
		info.GuildPoint2		= InPoint2;
		info.GuildRankPer2		= InPer2;

		GuildVSInfoList.Add( info );
	}

	#region 명예의 전당 - 서브메뉴 갱신
	void UpdateSubPersonalRank( bool InInitPageNum )
	{
		// Scope is set to AllUser on every reload.
		ptcRankSearch.searchScope			= WebProtocol_RankingSearch.ESearchScope.AllUser;

		// True for a new sub-tab or land, false for refreshes that keep the page, such as a toggle
		// or search.
		if ( InInitPageNum )
		{
			currentPageNum						= 1;
			CalcPageNum();
		}  

		switch ( currentPersonalRankTab )
		{
			case EPersonalRankTab.ChampLeague_Pre:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.ArenaPreRank;
				break;
			case EPersonalRankTab.ChampLeague_Total:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.ArenaTotalRank;
				break;
			case EPersonalRankTab.DominionMode_Pre:
				// Only the dominion pre-rank sends the land index; other types leave whatever
				// LandIndex the protocol last held.
				ptcRankSearch.LandIndex		= currentLandIndex;
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildTowerPersonalPreRank;
				break;
			case EPersonalRankTab.DominionMode_Total:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildTowerPersonalTotalRank;
				break;
			case EPersonalRankTab.TowerDefence_Pre:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.TowerDefPreRank;
				break;
			case EPersonalRankTab.TowerDefence_Total:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.TowerDefTotalRank;
				break;
		}

		// The nickname becomes the search name only when the option is on; otherwise SearchName
		// keeps its previous value.
		if ( ChkMyInfoOption.value )
			ptcRankSearch.SearchName	= Singleton<AccountInfo>.instance.Account.NickName;

		bIsSearchOptionFlag	= false;

		ptcRankSearch.Request( new OnAckDelegate( AckPearsonalRankSearch ), new OnAckDelegate( AckPearsonalRankSearch ) );
	}
	
	void UpdateSubGuildRank( bool InInitPageNum )
	{
		ptcRankSearch.searchScope			= WebProtocol_RankingSearch.ESearchScope.AllUser;

		if ( InInitPageNum )
		{
			currentPageNum						= 1;
			CalcPageNum();
		}

		switch ( currentGuildRankTab )
		{
			case EGuildRankTab.ChampLeague_Pre:
				ptcRankSearch.LandIndex		= currentLandIndex;
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildArenaLeagueRank;
				// Each guild type registers the callback that fills its list and empties that
				// list, so rows from an earlier request do not remain.
				ptcRankSearch.GuildRankDele	= NotifyAddGuildRank;
				GuildRankInfoList.Clear();
				break;
			case EGuildRankTab.DominionMode_Pre:
				ptcRankSearch.LandIndex		= currentLandIndex;
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
				ptcRankSearch.GuildRankDele	= NotifyAddGuildRank;
				GuildRankInfoList.Clear();
				break;
			case EGuildRankTab.Guild_Total:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildTowerMedalRank;
				ptcRankSearch.GuildMedalDele = NotifyAddGuildRankMedal;
				GuildRankInfoList.Clear();
				break;
			case EGuildRankTab.GuildVS_Pre:
				ptcRankSearch.rankType		= WebProtocol_RankingSearch.ERankSearchType.GuildVSRank;
				ptcRankSearch.GuildVSInfoDele = NotifyAddGuildVSInfo;
				GuildVSInfoList.Clear();
				break;
		}

		// An own-guild search needs the account to have a guild; without one the option has no
		// effect on the request.
		if ( ChkMyInfoOption.value && Singleton<AccountInfo>.instance.Account.HasGuild() )
			ptcRankSearch.SearchName	= Singleton<AccountInfo>.instance.Guild.Name;

		bIsSearchOptionFlag	= false;
		
		ptcRankSearch.Request( new OnAckDelegate( AckGuildRankSearch ), new OnAckDelegate( AckGuildRankSearch ) );
	}
	#endregion
	
	#region 명예의 전당 - 정보 획득 콜백
	void AckPearsonalRankSearch( int iErrorCode )
	{
		// Only success binds the list and restarts the throttle; a failure skips both.
		if ( iErrorCode == 0 )
		{
			// Personal rows are read straight from ptcRankSearch.RankList rather than from a local
			// list.
			PnDragUserRank.Init(ptcRankSearch.RankList.Count, NotifyUpdateUserRank, NotifyCreateUserRank);
			
			// 정복모드일 때에는, 지역과 보스이름을 표기함
			if ( currentPersonalRankTab == EPersonalRankTab.DominionMode_Pre )
			{
				int nMapIndex = 0;
				// Finds the boss of the map the server returned; with none found the label is
				// hidden.
				ResCreature	Boss	= Utility.Game.GetBossInMap(ptcRankSearch.MapIndex, out nMapIndex);
				if ( Boss != null )
				{
					LbPersonalRankBossName.cachedGameObject.SetActive(true);
					LbPersonalRankBossName.text	= Boss.Name;
				}
				else
				{
					LbPersonalRankBossName.cachedGameObject.SetActive(false);
				}
				
				// 내길드 순위로 결과가 나왔을 경우엔, pmleLandSelectMenu의 값을 서버에서 보낸 지역번호로 갱신한다.
				if ( ( bIsSearchOptionFlag || ChkMyInfoOption.value ) && ptcRankSearch.RecvCount > 0 )
				{
					// With own or searched results, the land title follows the server's LandIndex,
					// e.g. 2 shows items[1]; otherwise the current land is shown.
					LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[ptcRankSearch.LandIndex - 1];
				}
				else
					LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[currentLandIndex - 1];
			}
			
			RefreshRankSearch					= DateTime.Now;	
		}
		
		// Also runs after a failed request. An empty page outside a name search steps back: an
		// empty page 4 returns the range to page 3, ranks 41 to 60.
		if ( ptcRankSearch.RecvCount == 0 && !bIsSearchOptionFlag )
		{
			currentPageNum						= Mathf.Max( 1, currentPageNum - 1 );
			CalcPageNum();
		}
	}
	
	void AckGuildRankSearch( int iErrorCode )
	{
		if ( iErrorCode == 0 )
		{
			switch ( currentGuildRankTab )
			{
				
				case EGuildRankTab.DominionMode_Pre:
					// 내길드 순위로 결과가 나왔을 경우엔, pmleLandSelectMenu의 값을 서버에서 보낸 지역번호로 갱신한다.
					if ( ( bIsSearchOptionFlag || ChkMyInfoOption.value ) && ptcRankSearch.RecvCount > 0 )
					{
						// A LandIndex of 0 or below falls back to the first land's title.
						if ( ptcRankSearch.LandIndex > 0 )
							LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[ptcRankSearch.LandIndex - 1];
						else
							LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[0];
					}
					else
						LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[currentLandIndex - 1];
					PnDragGuildRank.Init(GuildRankInfoList.Count, NotifyUpdateGuildRank, NotifyCreateGuildRank);
					break;
				case EGuildRankTab.ChampLeague_Pre:
					PnDragGuildRank.Init(GuildRankInfoList.Count, NotifyUpdateGuildRank, NotifyCreateGuildRank);
					break;
				case EGuildRankTab.GuildVS_Pre:
					// VS results bind to their own panel and list; every other guild type uses
					// GuildRankInfoList.
					PnDragGuildVSRank.Init(GuildVSInfoList.Count, NotifyUpdateGuildVSRank, NotifyCreateGuildVSRank);
					break;
				case EGuildRankTab.Guild_Total:
					PnDragMedalRank.Init(GuildRankInfoList.Count, NotifyUpdateMedalRank, NotifyCreateMedalRank);
					break;
			}

			RefreshRankSearch					= DateTime.Now;
		}
		
		if ( ptcRankSearch.RecvCount == 0 && !bIsSearchOptionFlag )
		{
			currentPageNum						= Mathf.Max( 1, currentPageNum - 1 );
			CalcPageNum();
		}
	}
	#endregion
	
	/// <summary>
	/// Hides every list panel, title group and the land menu so that UpdateMenuTitleGroup shows
	/// exactly one panel and one title group.
	/// </summary>
	private void ClearUIGroup()
	{
		PnDragGuildRank.cachedGameObject.SetActive(false);
		PnDragUserRank.cachedGameObject.SetActive(false);
		PnDragMedalRank.cachedGameObject.SetActive(false);
		PnDragGuildVSRank.cachedGameObject.SetActive(false);
		
		UserRankTitleGroup.SetActive( false );
		GuildRankTitleGroup.SetActive( false );
		DominionModeUserRankTitleGroup.SetActive( false );
		DominionModeGuildRankTitleGroup.SetActive( false );
		GuildTotalRankTtileGroup.SetActive( false );
		GuildVSTitleGroup.SetActive( false );
		
		PmLandSelectMenu.gameObject.SetActive(false);
	}

	private void UpdateMenuTitleGroup()
	{	
		ClearUIGroup();

		if ( currentRankTab == ERankTab.Personal )
		{
			LbSearchTitle.text			= Localization.Get( "NickNameSearch" );
			LbMyInfoOption.text			= Localization.Get( "MyInfo" );

			// Champion-league pre and total share the user title group and differ only in the
			// point column header.
			if ( currentPersonalRankTab == EPersonalRankTab.ChampLeague_Pre )
			{
				UILabel	PreGuildVSScore	= UserRankTitleGroup.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
				PreGuildVSScore.text	= Localization.Get( "PreGuildVSScore" );

				UserRankTitleGroup.SetActive( true );
				PnDragUserRank.cachedGameObject.SetActive(true);
			}
			else if ( currentPersonalRankTab == EPersonalRankTab.ChampLeague_Total )
			{
				UILabel	PreGuildVSScore	= UserRankTitleGroup.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
				PreGuildVSScore.text	= Localization.Get( "TotalScore" );
				
				UserRankTitleGroup.SetActive( true );
				PnDragUserRank.cachedGameObject.SetActive(true);
			}
			else if ( currentPersonalRankTab == EPersonalRankTab.DominionMode_Pre )
			{
				// Dominion pre shows the land picker and its own title group, while its rows still
				// use the user panel.
				PmLandSelectMenu.gameObject.SetActive(true);
				LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[currentLandIndex - 1];
				DominionModeUserRankTitleGroup.SetActive( true );
				
				PnDragUserRank.cachedGameObject.SetActive(true);
			}
			else
			{
				// Remaining personal sub-tabs, dominion total and both tower-defence ones, use the
				// user title with the total-score header.
				UILabel	PreGuildVSScore	= UserRankTitleGroup.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
				PreGuildVSScore.text	= Localization.Get( "TotalScore" );
				
				UserRankTitleGroup.SetActive( true );
				PnDragUserRank.cachedGameObject.SetActive(true);
			}
		}
		else
		{
			LbSearchTitle.text			= Localization.Get( "GuildNameSearch" );
			LbMyInfoOption.text			= Localization.Get( "OwnGuildName" );
			
			if ( currentGuildRankTab == EGuildRankTab.ChampLeague_Pre )
			{
				UILabel	LB_GuildTowerPoint	= GuildRankTitleGroup.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
				LB_GuildTowerPoint.text	= Localization.Get( "PreGuildVSScore" );
				
				GuildRankTitleGroup.SetActive( true );

				LbSearchTitle.text			= Localization.Get( "GuildNameSearch" );
				LbMyInfoOption.text			= Localization.Get( "OwnGuildName" );

				PnDragGuildRank.cachedGameObject.SetActive(true);
			}
			else if( currentGuildRankTab == EGuildRankTab.DominionMode_Pre )
			{
				// Only this guild sub-tab shows the land picker; it reuses the guild title group
				// with a dominion score header.
				PmLandSelectMenu.gameObject.SetActive(true);
				LbLandSelectMenuTitle.text	= PmLandSelectMenu.items[currentLandIndex - 1];
				
				UILabel	LB_GuildTowerPoint	= GuildRankTitleGroup.transform.FindChild("LB_TowerPoint").GetComponent<UILabel>();
				LB_GuildTowerPoint.text	= Localization.Get( "PreDominionModeScore" );
					
				GuildRankTitleGroup.SetActive( true );
				
				PnDragGuildRank.cachedGameObject.SetActive(true);
			}
			else if(currentGuildRankTab == EGuildRankTab.GuildVS_Pre)
			{
				GuildVSTitleGroup.SetActive(true);
				PnDragGuildVSRank.cachedGameObject.SetActive(true);
			}
			else
			{
				// Guild_Total uses the medal title group and medal panel.
				DominionModeGuildRankTitleGroup.SetActive( true );
				PnDragMedalRank.cachedGameObject.SetActive(true);
			}
		}
	}
}
