/*
 * Drives the weekly dungeon lobby screen: picking a difficulty, picking a boss type, showing the
 * boss deck and reward, showing the player's stone counts, and opening the party popup or the
 * summon page. Awake caches every child widget once. OpenUI then either reopens the party popup
 * with the kept selection or resets the map index and gets lobby data, fetched again only when
 * AccountInfo says a refresh is due. AckDungeonLobbyInfo picks the boss type from the server
 * weekday and refreshes the deck, the stones and the level buttons. The difficulty handlers save
 * the choice to PlayerPrefs and keep the Enter button in step with the selected level button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModeWeeklyDungeonUI : MainUIParent
{
	public ModeWeeklyDungeonUI()
	{
	}

	private const int DEFINE_INVALID_MAP_INDEX = -1;
	private const int MonthlyDungeonMapIdx = 3100;
	/// <summary>
	/// One button per difficulty, in the order of btArrayName in Awake, so difficulty value minus
	/// one is the index.
	/// </summary>
	UIButton[] BtLevelList = new UIButton[6];
	private MainLobbyController MainCtrl;

	/// <summary>
	/// Static, so the chosen boss type is shared by every instance and kept between openings of the
	/// screen; OnClick_Enter and OnClick_Notice read it as well.
	/// </summary>
	static private ResWeeklyDungeonInfo.EBossType eBossType = ResWeeklyDungeonInfo.EBossType.None;
	private ResWeeklyDungeonInfo.EDifficulty eDungeonLevel = ResWeeklyDungeonInfo.EDifficulty.None;
	/// <summary>
	/// The setter moves the selection mark under the button at value minus one, so any value set
	/// here must match one of the six buttons and the buttons must already be cached by Awake.
	/// </summary>
	public ResWeeklyDungeonInfo.EDifficulty DungeonLevel
	{
		set
		{
			eDungeonLevel = value;
			GmSelectedLevelMark.transform.parent = BtLevelList[(int)eDungeonLevel-1].transform;
			GmSelectedLevelMark.transform.localPosition = Vector3.zero;
		}
		get { return eDungeonLevel; }
	}

	/// <summary>
	/// Backed by PlayerPrefs so the last difficulty the player picked survives restarts; on first
	/// read the key is seeded with Normal.
	/// </summary>
	private ResWeeklyDungeonInfo.EDifficulty DefaultDungeonLevel
	{
		get
		{
			if( PlayerPrefs.HasKey("ModeWeeklyDungeonDifficulty") == false )
			{
				PlayerPrefs.SetInt("ModeWeeklyDungeonDifficulty", (int)ResWeeklyDungeonInfo.EDifficulty.Normal);
			}

			return (ResWeeklyDungeonInfo.EDifficulty)(PlayerPrefs.GetInt("ModeWeeklyDungeonDifficulty"));
		}
		set { PlayerPrefs.SetInt("ModeWeeklyDungeonDifficulty", (int)value); }
	}

	System.DayOfWeek eDayOfWeek = System.DayOfWeek.Monday;
	int iSelectMapIdx = -1;

	UIButton BtEnterDungeon;

	SummonPageUI summonPageUI;				// 해당 모드에서 사용하는 소환 UI
	UISummonStoneItem RewardSummonStone;	// 해당 던전에서 겅략할 소환석

	GameObject BossTypeSelectGroup;			// 주간 던전 보스 타입 선택 그룹
	UILabel	LbBossType;						// 주간 던전 보스 타입
	UIButton BtDiabolic;                    // 악마 버튼
	UIMonsterListView BossDeckInfo;	// 보스 몬스터 구성 덱 정보.

	UILabel LbMonsterListTitle;		// 보스 등장 몬스터 타이틀
	GameObject GmSelectedLevelMark;	// 현재 선택된 난이도 표시 아바타.

	// 흩뿌려진 소환석 정보
	UISummonStoneItem[] MySummonStone = new UISummonStoneItem[4];
	UISummonStoneItem MyExchangeTicket;		// 나의 소환석 교환권
	UISummonStoneItem MyChooseTicket;		// 나의 소환석 소환권

	/// <summary>
	/// Caches all child widgets by path. If a path does not exist, Find returns null and the
	/// GetComponent call after it throws, so these paths must match the prefab.
	/// </summary>
	void Awake()
	{
		// Front UI Camera
		GameObject CameraFront = GameObject.Find("UICamera");
		summonPageUI = CameraFront.transform.FindChild( "SummonPageUI" ).GetComponent<SummonPageUI>();
		summonPageUI.gameObject.SetActive( false );

		MainCtrl = GameObject.Find( "MainLobbyController" ).GetComponent<MainLobbyController>();

		// 난이도 선택 그룹
		Transform tfLvSelectGroup = transform.FindChild( "PnDungeonMain/LevelSelectGroup" );
		GmSelectedLevelMark = tfLvSelectGroup.FindChild( "SelectedMark" ).gameObject;
		RewardSummonStone = tfLvSelectGroup.FindChild( "RewardDesc" ).GetComponent<UISummonStoneItem>();
		string[] btArrayName =	{	"BT_VeryEasy",	"BT_Easy",	"BT_Normal",
									"BT_Hard",		"BT_VeryHard", "BT_Diabolic"
								};
		for ( int i = 0; i < btArrayName.Length; ++i )
		{
			BtLevelList[i] = tfLvSelectGroup.Find(btArrayName[i]).GetComponent<UIButton>();
		}
		// Finds the same child as the last entry of BtLevelList, so changes to BtDiabolic also
		// change BtLevelList[5].
		BtDiabolic = tfLvSelectGroup.FindChild( "BT_Diabolic" ).GetComponent<UIButton>();

		// 보스 몬스터 덱 정보.
		Transform tfMonsterList = transform.FindChild( "PnDungeonMain/WeeklyMonsterList" );
		BossDeckInfo = tfMonsterList.FindChild( "MonsterViewGroup" ).GetComponent<UIMonsterListView>();
		BossTypeSelectGroup = tfMonsterList.FindChild( "BossTypeSelectGroup" ).gameObject;
		LbBossType = tfMonsterList.FindChild( "Lb_BossType" ).GetComponent<UILabel>();
		LbMonsterListTitle = tfMonsterList.FindChild( "SP_UITitleBG/Label" ).GetComponent<UILabel>();

		// 소환석 정보
		Transform tfMySummon = transform.FindChild( "PnDungeonMain/SummonStone" );
		MySummonStone[0] = tfMySummon.FindChild( "SummonStoneItem01" ).GetComponent<UISummonStoneItem>();
		MySummonStone[1] = tfMySummon.FindChild( "SummonStoneItem02" ).GetComponent<UISummonStoneItem>();
		MySummonStone[2] = tfMySummon.FindChild( "SummonStoneItem03" ).GetComponent<UISummonStoneItem>();
		MySummonStone[3] = tfMySummon.FindChild( "SummonStoneItem04" ).GetComponent<UISummonStoneItem>();
		MyExchangeTicket = tfMySummon.FindChild( "ExchangeTicket" ).GetComponent<UISummonStoneItem>();
		MyChooseTicket = tfMySummon.FindChild( "ChooseTicket" ).GetComponent<UISummonStoneItem>();

		BtEnterDungeon = tfMySummon.FindChild( "BT_Enter" ).GetComponent<UIButton>();
	}

	/// <summary>
	/// When PopupUI_SelectPartyAndBoss has DeckOption set, the screen returns straight to that
	/// popup with the kept map, day, boss and level, and does not fetch lobby data again.
	/// </summary>
	public void OpenUI()
	{
		if( Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.DeckOption == false )
		{
			DungeonLevel = DefaultDungeonLevel;
			iSelectMapIdx = DEFINE_INVALID_MAP_INDEX;

			// 던전 요청 정보.
			var weeklyDungeonProtocol = (Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon))) as WebProtocol_WeeklyDungeon;
			if( weeklyDungeonProtocol != null )
			{
				// Asks the server only when a refresh is due; otherwise it calls the handler with
				// error code 0 so the data already held by the protocol is used again.
				if( Singleton<AccountInfo>.instance.IsRefreshTimeWeekyDungeon() == true )
				{
					weeklyDungeonProtocol.reqType = WebProtocol_WeeklyDungeon.ReqType.LobbyInfo;
					weeklyDungeonProtocol.Request( AckDungeonLobbyInfo , AckDungeonLobbyInfo );
				}
				else
				{
					AckDungeonLobbyInfo(0);
				}
			}
		}
		else
		{
			Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.OpenPopupWindow(iSelectMapIdx, eDayOfWeek, eBossType, eDungeonLevel, null );
		}
	}

	/// <summary>
	/// Success handler for lobby info; a non-zero error code only clears the selected map index, so
	/// Enter then opens the popup with the invalid index.
	/// </summary>
	void AckDungeonLobbyInfo( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

			var protocol = (Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon))) as WebProtocol_WeeklyDungeon;
			if( protocol != null )
			{
				// The server sends the weekday as an int cast to DayOfWeek, where Sunday is 0 and
				// Monday is 1.
				eDayOfWeek = (System.DayOfWeek)protocol.iDayOfWeek;
				switch( eDayOfWeek )
				{
				case System.DayOfWeek.Monday:
				case System.DayOfWeek.Tuesday:
				case System.DayOfWeek.Wednesday:
				case System.DayOfWeek.Thursday:
				{
					// 던전 생성.
					iSelectMapIdx = ResouceManager.instance.GetWeeklyDungeonMapIndex((int)eDayOfWeek-1, (int)DefaultDungeonLevel);

					BossTypeSelectGroup.SetActive(false);
					eBossType = GetBossType(eDayOfWeek);
				}
				break;
				// Friday to Sunday show the boss picker and clear the map index; eBossType keeps
				// its earlier value.
				default:
				{
					iSelectMapIdx = DEFINE_INVALID_MAP_INDEX;
					BossTypeSelectGroup.SetActive(true);
				}
				break;
				}

				// Utility.Game.stringBuilder is shared, so it is emptied before use and again
				// after, leaving no text for the next caller.
				Utility.Game.stringBuilder.Length = 0;
				Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossMonsterListTitle" ), Utility.Game.GetDayOfWeekString(eDayOfWeek) );
				LbMonsterListTitle.text = Utility.Game.stringBuilder.ToString();
				Utility.Game.stringBuilder.Length = 0;

				// Order matters: UpdateBossDeck sets iSelectMapIdx from the boss type and level,
				// then UpdateLevelListState may change the difficulty and redraw the deck again.
				UpdateBossDeck();
				UpdateMySummonStone();
				UpdateLevelListState();
			}

			// While the tutorial is running, entering this screen reports the tutorial step to the
			// server, and AckTutorial moves the tutorial on.
			if( PopupUI_Tutorial2.bStartingNow == true )
			{
				Singleton<WebClientController>.instance.RequestProtocol( typeof(WebProtocol_TutorialUpdate), AckTutorial, AckTutorial );
			}
		}
		else
		{
			iSelectMapIdx = DEFINE_INVALID_MAP_INDEX;
		}
	}

	void AckTutorial( int iErrorCode )
	{
		if( iErrorCode == 0 )	// 성공..
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}
	}

	public override void OnCloseUI()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// With no boss type or no difficulty it shows an unknown deck and an unknown-type label.
	/// Otherwise it sets iSelectMapIdx from the boss type and level, shows that map's deck and
	/// builds a label such as weekday, space, then the localized type.
	/// </summary>
	void UpdateBossDeck()
	{
		// 던전 정보
		if( eBossType == ResWeeklyDungeonInfo.EBossType.None || eDungeonLevel == ResWeeklyDungeonInfo.EDifficulty.None )
		{
			BossDeckInfo.SetUnknown();

			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.Append( Utility.Game.GetDayOfWeekString( eDayOfWeek ) );
			Utility.Game.stringBuilder.Append( " " );
			Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossTypeInfo" ), Localization.Get( "BossUnknownType" ) );
			LbBossType.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
		else
		{
			iSelectMapIdx = ResouceManager.instance.GetWeeklyDungeonMapIndex((int)eBossType, (int)eDungeonLevel);
			BossDeckInfo.SetMap(iSelectMapIdx);

			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.Append( Utility.Game.GetDayOfWeekString( eDayOfWeek ) );
			Utility.Game.stringBuilder.Append( " " );
			switch( eBossType )
			{
			case ResWeeklyDungeonInfo.EBossType.Defence:
				Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossTypeInfo" ), Localization.Get( "BossDefType" ) );
				break;
			case ResWeeklyDungeonInfo.EBossType.Melee:
				Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossTypeInfo" ), Localization.Get( "BossMeleeType" ) );
				break;
			case ResWeeklyDungeonInfo.EBossType.Ranged:
				Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossTypeInfo" ), Localization.Get( "BossRangeType" ) );
				break;
			case ResWeeklyDungeonInfo.EBossType.Heal:
				Utility.Game.stringBuilder.AppendFormat( Localization.Get( "BossTypeInfo" ), Localization.Get( "BossHealType" ) );
				break;
			}
			LbBossType.text = Utility.Game.stringBuilder.ToString();
			// The same label text is given to the party popup so it can show the boss type too.
			Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.BossTypeInfo = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}

		// 보상 정보
		ItemRes itemRes = ResouceManager.instance.GetWeeklyRewardItem( (int)eBossType, (int)eDungeonLevel);
		if( itemRes != null )
		{
			RewardSummonStone.SetData(itemRes, itemRes.Amount);
		}
		else
		{
			RewardSummonStone.SetData( eBossType, 0 );
		}
	}

	// 획득한 스톤이나, 현재 보유하고 있는 스톤 정보를 갱신한다.
	void UpdateMySummonStone()
	{
		int Value = 0;
		// Account counts are strings; int.TryParse sets Value to 0 when a string cannot be parsed,
		// so bad data shows as 0 and not an error.
		int.TryParse( Singleton<AccountInfo>.instance.Account.exchangeTicket, out Value );
		MyExchangeTicket.SetData( ItemRes.EItemType.ExchangeTicket, Value );

		int.TryParse( Singleton<AccountInfo>.instance.Account.chooseTicket, out Value );
		MyChooseTicket.SetData( ItemRes.EItemType.ChooseStone, Value );

		int.TryParse( Singleton<AccountInfo>.instance.Account.defStone, out Value );
		// The ResWeeklyDungeonInfo constants pick the slot for each stone type among the four
		// cached widgets.
		MySummonStone[ResWeeklyDungeonInfo.Defence].SetData( ResWeeklyDungeonInfo.EBossType.Defence, Value );
		int.TryParse( Singleton<AccountInfo>.instance.Account.meleeStone, out Value );
		MySummonStone[ResWeeklyDungeonInfo.Melee].SetData( ResWeeklyDungeonInfo.EBossType.Melee, Value );
		int.TryParse( Singleton<AccountInfo>.instance.Account.rangeStone, out Value );
		MySummonStone[ResWeeklyDungeonInfo.Ranged].SetData( ResWeeklyDungeonInfo.EBossType.Ranged, Value );
		int.TryParse( Singleton<AccountInfo>.instance.Account.healStone, out Value );
		MySummonStone[ResWeeklyDungeonInfo.Heal].SetData( ResWeeklyDungeonInfo.EBossType.Heal, Value );
	}

	/// <summary>
	/// Entering needs a boss type; on Friday to Sunday the player must pick one first, or a confirm
	/// box explains why.
	/// </summary>
	public void OnClick_Enter()
	{
		if( eBossType == ResWeeklyDungeonInfo.EBossType.None )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("MessageNoSelectBossType"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			return;
		}

		Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.OpenPopupWindow(iSelectMapIdx, eDayOfWeek, eBossType, eDungeonLevel, null );
	}

	public void OnClick_Summon()
	{
		// The summon page's hero list is built only on first use; later clicks only push the page
		// onto the screen stack.
		if( summonPageUI.IsInit == false )
		{
			StartCoroutine( "LoadingSummonPageUI" );
		}
		else
		{
			MainCtrl.screenChanger.PushUItack(new ActiveDelegate(SetActiveSummonPageUI), ScreenChanger.ECurrentUIState.SummonPage, 0.2f, 0.05f, null);	
		}
	}

	public void OnClick_ExchangeStone()
	{
		Singleton_PrefabUI<PopupUI_ExchangeStone>.instance.OpenPopupWindow( MessageExchangeStone );
	}
	
	public void MessageExchangeStone( bool bResult )
	{
		if( bResult == true )
		{
			UpdateMySummonStone();
		}
	}
	
	/// <summary>
	/// Adds every creature to the summon page, yielding one frame after each 30 so the build is
	/// spread out: with 95 creatures it waits after the list init and after 30, 60 and 90.
	/// </summary>
	IEnumerator LoadingSummonPageUI()
	{	
		int minLoadHeroCnt = 30;
		int curLoadHeroCnt = 0;
		
		Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);
		
		summonPageUI.InitHeroList();
		
		yield return null;
		
		Dictionary<int, ResCreature> dic = ResouceManager.instance.GetCreatureDic();
		foreach ( KeyValuePair<int, ResCreature> it in dic )
		{
			summonPageUI.AddHero( it.Value );

			++curLoadHeroCnt;	
			if ( curLoadHeroCnt >= minLoadHeroCnt )
			{
				curLoadHeroCnt = 0;
				yield return null;
			}
		}
		
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		
		// Set only after all heroes are added, so an interrupted load runs again on the next
		// click.
		summonPageUI.IsInit = true;
		MainCtrl.screenChanger.PushUItack(new ActiveDelegate(SetActiveSummonPageUI),ScreenChanger.ECurrentUIState.SummonPage, 0.2f, 0.05f, null);
	}
	#region "선택 난이도"

	/// <summary>
	/// Each difficulty handler moves the mark first, then saves the choice as the default, redraws
	/// the deck and updates the Enter button.
	/// </summary>
	public void OnClick_Diabolic()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Diabolic;
		DefaultDungeonLevel = eDungeonLevel;

		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
	}

	public void OnClick_VeryHard()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryHard;
		DefaultDungeonLevel = eDungeonLevel;

		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
    }

	public void OnClick_Hard()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Hard;
		DefaultDungeonLevel = eDungeonLevel;
		
		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
	}

	public void OnClick_Normal()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Normal;
		DefaultDungeonLevel = eDungeonLevel;

		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
	}

	public void OnClick_Easy()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Easy;
		DefaultDungeonLevel = eDungeonLevel;

		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
	}

	public void OnClick_VeryEasy()
	{
		DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryEasy;
		DefaultDungeonLevel = eDungeonLevel;

		// 던전 정보
		UpdateBossDeck();
		UpdateStartState();
	}
	#endregion

	#region "보스 몬스터 리스트 타입 선택"
	/// <summary>
	/// Boss type handlers redraw only the deck and reward; the Enter button state depends on
	/// difficulty, not boss type.
	/// </summary>
	public void OnClick_DefBoss()
	{
		eBossType = ResWeeklyDungeonInfo.EBossType.Defence;
		UpdateBossDeck();
	}

	public void OnClick_MeleeBoss()
	{
		eBossType = ResWeeklyDungeonInfo.EBossType.Melee;
		UpdateBossDeck();
	}

	public void OnClick_RangeBoss()
	{
		eBossType = ResWeeklyDungeonInfo.EBossType.Ranged;
		UpdateBossDeck();
	}

	public void OnClick_HealBoss()
	{
		eBossType = ResWeeklyDungeonInfo.EBossType.Heal;
		UpdateBossDeck();
	}
	#endregion

	// 요일에 맞는 보스 타입을 구함.
	ResWeeklyDungeonInfo.EBossType GetBossType( System.DayOfWeek InDayOfWeek )
	{
		// Monday maps to the boss type with value 0 and Thursday to value 3; other days give None,
		// meaning the player picks.
		switch( InDayOfWeek )
		{
		case System.DayOfWeek.Monday:
		case System.DayOfWeek.Tuesday:
		case System.DayOfWeek.Wednesday:
		case System.DayOfWeek.Thursday:
			return (ResWeeklyDungeonInfo.EBossType)((int)InDayOfWeek-1);  
		}

		return ResWeeklyDungeonInfo.EBossType.None;
	}

	/// <summary>
	/// Show and hide callback for the screen changer: showing turns on the back panel, opens the
	/// summon page and sets the top title; hiding closes the summon page.
	/// </summary>
	void SetActiveSummonPageUI( bool b )
	{
		MainCtrl.BackPanel.SetActive(b);
		
		if( b == true )
		{
			summonPageUI.gameObject.SetActive( true );
			summonPageUI.OpenUI();

			MainCtrl.LbTopInfoTitle.text = Localization.Get( "UITopInfoWeeklyDungeon" );
		}
		else
		{
			summonPageUI.OnCloseUI();
		}
	}

	/// <summary>
	/// True only when the protocol's lastClearTime parses and falls on the same day, month and year
	/// as the server time; a missing protocol or a bad time string gives false.
	/// </summary>
	bool IsClearNormalGame()
	{
		var weeklyDungeonProtocol = (Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon))) as WebProtocol_WeeklyDungeon;
		DateTime TimeInfo;
		if( weeklyDungeonProtocol != null && DateTime.TryParse( weeklyDungeonProtocol.lastClearTime, out TimeInfo ) )
		{
			// 정상 데이터 이다.!!
			if( TimeInfo.Day != Singleton<AccountInfo>.instance.serverTime.Day )
			{
				// 마지막으로 클리어한 던전 시간은 오늘이 아니야..
				return false;
			}
			
			if( TimeInfo.Month != Singleton<AccountInfo>.instance.serverTime.Month )
			{
				// 마지막으로 클리어한 던전 시간은 오늘이 아니야..				
				return false;
			}
			
			if( TimeInfo.Year != Singleton<AccountInfo>.instance.serverTime.Year )
			{
				// 마지막으로 클리어한 던전 시간은 오늘이 아니야..
				return false;
			}

			// 오늘 클리어 했다..
			return true;
		}
		
		return false;
	}

	// Weekly Dungeon Notice
	public void OnClick_Notice()
	{
		string strHelp = string.Empty;

		// The tip always names the Diabolic reward for the current boss type, whatever difficulty
		// is selected, and uses "??" when there is none.
		ItemRes itemRes = ResouceManager.instance.GetWeeklyRewardItem( (int)eBossType, (int)ResWeeklyDungeonInfo.EDifficulty.Diabolic);
		if( itemRes != null )
		{
			strHelp = itemRes.ItemName;
		}
		else
		{
			strHelp = "??";
		}

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("WeeklyDungeonClearTip2"), strHelp);

		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), 
			                                                     null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );

		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// After a clear today all six buttons are locked; otherwise the five normal levels are open
	/// and Diabolic is locked.
	/// </summary>
	void UpdateLevelListState()
	{
		if( IsClearNormalGame() == true )
		{
			// 기존 버튼은 선택 못하도록 한다.
			for( int i=0; i<6; ++i )
			{
				BtLevelList[i].isEnabled = false;
				BtLevelList[i].SetState( UIButtonColor.State.Disabled, true );
			}

			// With lastDifficulty 5, Diabolic alone is opened again and selected through
			// OnClick_Diabolic, which also saves it and updates the deck and Enter.
			if( Singleton<AccountInfo>.instance.Account.lastDifficulty == 5 )
			{
				BtDiabolic.isEnabled = true;
				BtDiabolic.SetState( UIButtonColor.State.Normal, true);
				OnClick_Diabolic();
			}
			else if( Singleton<AccountInfo>.instance.Account.lastDifficulty == 6 )
			{
				// With lastDifficulty 6 the selection moves to VeryHard; its button is disabled,
				// so UpdateStartState disables Enter.
				DefaultDungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryHard;
				DungeonLevel = DefaultDungeonLevel;
				UpdateStartState();
			}
			else
			{
				// Here the selected button is disabled like all the others, so Enter ends up
				// disabled.
				UpdateStartState();
			}
		}
		else
		{
			for( int i=0; i<6; ++i )
			{
				BtLevelList[i].isEnabled = true;
				BtLevelList[i].SetState( UIButtonColor.State.Normal, true);
			}

			// BtDiabolic is BtLevelList[5], so this undoes the enable from the loop just above.
			BtDiabolic.isEnabled = false;
			BtDiabolic.SetState( UIButtonColor.State.Disabled, true);

			// A saved Diabolic choice cannot be kept while it is locked, so it falls back to
			// VeryHard, which is saved, marked and redrawn.
			if( DefaultDungeonLevel == ResWeeklyDungeonInfo.EDifficulty.Diabolic )
			{
				DefaultDungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryHard;
				DungeonLevel = DefaultDungeonLevel;
				UpdateBossDeck();
			}

			UpdateStartState();
		}
	}

	/// <summary>
	/// Enter follows the selected difficulty button: enabled only when that button, at level minus
	/// one, is enabled.
	/// </summary>
	void UpdateStartState()
	{
		// 현재 선택 버튼 상태는??
		if( BtLevelList[(int)DungeonLevel-1].isEnabled == true )
		{
			BtEnterDungeon.SetState( UIButtonColor.State.Normal, true );
			BtEnterDungeon.isEnabled = true;
		}
		else
		{
			BtEnterDungeon.SetState( UIButtonColor.State.Disabled, true );
			BtEnterDungeon.isEnabled = false;
		}
	}
}
