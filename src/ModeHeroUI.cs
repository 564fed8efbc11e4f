/*
 * Drives a lobby screen shared by three battle modes (hero battle, tower defence and guild tower
 * defence). It shows the selected party, the player's entries, score and rank, a reward table and
 * paged ranking lists, and it starts a battle. Start finds the widgets, builds the reward rows and
 * pools the ranking rows. SetModeUI then relabels everything for one mode and clears
 * bReqEnterData, so Update sends that mode's enter request once the lobby data is ready, and
 * AckEnterHeroMode fills in the stats. Ranking tabs request 20-entry pages, and the UpdateDrag
 * coroutine asks for the next or previous page when the list is scrolled past its ends. One
 * StringBuilder field is shared by nearly every method and is emptied after each use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ModeHeroUI : MainUIParent
{
	/// <summary>
	/// Page size of every ranking request and the number of rank rows pooled at start; rangeMax is
	/// always RankRange + SearchRange - 1, so RankRange 21 asks for ranks 21 to 40.
	/// </summary>
	const int SearchRange = 20;
	/// <summary>
	/// Static flag read by InitDominionModeUI: when set, the guild raid result box opens and the
	/// flag is cleared, so the box shows a single time per setting.
	/// </summary>
	public static bool bOpenGuildRaidBossKill;
	private FriendVisitUI VisitUI;

	private UILabel LbRankTitle;
	private UILabel LbBattleScoreTitle;
	private UILabel LbBattleCount;
	private UILabel LbBattlePoint;
	private UILabel LbRank;
	private UILabel LbWinCount;
	private UILabel LbCount;
	private UILabel LbCountTime;
	private UILabel LbCountTimeTitle;
	/// <summary>
	/// Set at the end of Start; OnEnable and OnClickModeInfoTab do nothing until then, because the
	/// widget references are still null before Start runs.
	/// </summary>
	private bool bInitUI;

	/// <summary>
	/// Index of the info tab shown, written after each tab switch. The rank tab handlers return
	/// early when it already equals their tab, and paging and UpdateDrag branch on it (0 gift, 1
	/// total, 2 friend or guild, 3 last rank or medal).
	/// </summary>
	private int CurrentTabIndex;
	private UIButton_Tab HeroModeInfoTabs;
	private GameObject RootHeroModeList;
	private UIScrollView PnDragGiftList;
	private UIGrid GridGiftList;
	private UIGrid GridTowerGiftList;
	private GameObject PnGiftListBG;
	private UIScrollView PnDragRankList;
	private UIGrid GridRankList;
	private GameObject PnRankListBG;

	private UILabel LbPartyFormDesc;
	private UIButton BtOnStart;

	/// <summary>
	/// Number of rows in use at the front of RankItemList; rows past it are inactive and get reused
	/// by the next fill.
	/// </summary>
	private int ActiveItemCount;
	/// <summary>
	/// Rows in use at the front of GuildMedalList, advanced by SetGuildMedalInfo.
	/// </summary>
	private int ActiveGuildMedalItem = 0;
	/// <summary>
	/// Rows in use at the front of GuildList, shared by guild rank rows and land rank rows.
	/// </summary>
	private int ActiveGuildItem = 0;
	/// <summary>
	/// Enter response for hero battle and tower defence; its battleInfo feeds the score, rank and
	/// last-rank views.
	/// </summary>
	private WebProtocol_HeroBattleEnter ModeInfoPtc;
	private WebProtocol_RankingSearch RankSearchPtc;

	private GameObject SpArenaTitleBG;
	private UIButton_Tab PartyTabs;

	/// <summary>
	/// Negated scroll offset at which the last loaded row reaches the panel bottom; UpdateDrag
	/// requests the next page once the clip region's y drops below it.
	/// </summary>
	private float LastDragPos;
	/// <summary>
	/// True while a ranking request is in flight; UpdateDrag does no paging until an ack clears it.
	/// </summary>
	private bool bGetList;
	/// <summary>
	/// Static, so the chosen guild land outlives any one instance of this UI; read and written
	/// through CurGuildLandIndex.
	/// </summary>
	private static int GuildLandIndex;
	/// <summary>
	/// 1-based rank of the first row on the current page.
	/// </summary>
	private int RankRange = 1;
	/// <summary>
	/// Direction of the last page change; after a load the list is scrolled to its top when true
	/// and to its bottom when false.
	/// </summary>
	private bool bNext = true;

	/// <summary>
	/// Tab order of HeroModeInfoTabs; OnClickModeInfoTab casts the incoming tab index to this.
	/// </summary>
	public enum EModeHeroInfoTab : int
	{
		Gift = 0,
		TotalRank,
		FriendRank,
		LastRankInfo,
	}

	/// <summary>
	/// Start-button handlers bound to methods by name in Start; SetModeUI swaps which one BtOnStart
	/// holds.
	/// </summary>
	private EventDelegate HeroBattleEvent = new EventDelegate();
	private EventDelegate TowerDefEvent = new EventDelegate();
	private EventDelegate GuildTowerDefEvent = new EventDelegate();

	/// <summary>
	/// Mode of the screen. Its values are cast straight to
	/// WebProtocol_RankingSearch.ERankSearchType and handed to ModeInfoPtc, so the numbering must
	/// match theirs; PlayBallController is an alias with the value of HeroBattle.
	/// </summary>
	public enum EModeUIType : int
	{
		HeroBattle = 0,
		TowerDefence,
		GuildTowerDefence,
		PlayBallController = HeroBattle,
	}

	public EModeUIType UIType;

	/// <summary>
	/// Pairs a dominion land with the competition rank computed in AckSearchLandRank.
	/// </summary>
	class DominionRankInfo
	{
		public DominionLandInfo dInfo;
		public byte rankNum;
	}

	//==========================================================================================================================================
	private List<HeroModeRankItem> RankItemList = new List<HeroModeRankItem>();
	private List<HeroModeRankItem_GuildMedal> GuildMedalList = new List<HeroModeRankItem_GuildMedal>();
	private List<HeroModeRankItem_Guild> GuildList = new List<HeroModeRankItem_Guild>();
	/// <summary>
	/// Rank range labels for the 15 reward rows. Entries 1 and 2 are rewritten by each mode's gift
	/// setup; the rest are built once in InitGiftStrTable.
	/// </summary>
	private string[] GiftRange = new string[15];
	/// <summary>
	/// The four formation slots. Their count also sets the loops over HeroDeckEffect and the
	/// full-party check in OnClickModeBattleStart.
	/// </summary>
	private FormationButton[] ArenaPartys = new FormationButton[4];

	/// <summary>
	/// Per-slot synergy effect objects, index-matched to ArenaPartys.
	/// </summary>
	private GameObject[] HeroDeckEffect = new GameObject[4];
	//==========================================================================================================================================
	public int CurGuildLandIndex
	{
		get { return GuildLandIndex;}
		set { GuildLandIndex = value;}
	}

	/// <summary>
	/// Shared builder: each user leaves it at Length 0 so that the next AppendFormat starts empty.
	/// A method that skipped the reset would prepend stale text to another label.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Caches widgets by hierarchy path, so renaming any child in the prefab turns the matching
	/// lookup into a null reference here.
	/// </summary>
	void Start()
	{
		UnityEngine.Transform _tsUICamera = GameObject.Find("UICamera").transform;
		VisitUI = _tsUICamera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		RootHeroModeList = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList").gameObject;

		LbPartyFormDesc = RootHeroModeList.transform.FindChild("Lb_PartyFormDesc").GetComponent<UILabel>();
		
		HeroModeInfoTabs = RootHeroModeList.transform.FindChild("HeroModeInfoTabs").GetComponent<UIButton_Tab>();

		PnDragGiftList = RootHeroModeList.transform.FindChild("PN_DragGiftList").GetComponent<UIScrollView>();
		GridGiftList = PnDragGiftList.transform.FindChild("GridGiftList").GetComponent<UIGrid>();
		GridTowerGiftList = PnDragGiftList.transform.FindChild("GridTowerGiftList").GetComponent<UIGrid>();
		PnGiftListBG = RootHeroModeList.transform.FindChild("PN_GiftListBG").gameObject;

		PnDragRankList = RootHeroModeList.transform.FindChild("PN_DragRankList").GetComponent<UIScrollView>();
		GridRankList = PnDragRankList.transform.FindChild("GridRankList").GetComponent<UIGrid>();
		PnRankListBG = RootHeroModeList.transform.FindChild("PN_RankListBG").gameObject;

		Transform ModeHeroPartyFormation = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation");

		LbBattleCount = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleCount").GetComponent<UILabel>();
		LbBattleScoreTitle = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleScoreTitle").GetComponent<UILabel>();
		LbBattlePoint = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleScore").GetComponent<UILabel>();
		LbRankTitle = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbRankTitle").GetComponent<UILabel>();
		LbRank = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbRank").GetComponent<UILabel>();
		LbWinCount = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbWin").GetComponent<UILabel>();
		
		BtOnStart = ModeHeroPartyFormation.FindChild("SharedHero_Desc/BT_ModeStartButton").GetComponent<UIButton>();
		
		LbCount = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbCount").GetComponent<UILabel>();
		LbCountTime = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbCountTime").GetComponent<UILabel>();
		LbCountTimeTitle = LbCountTime.transform.FindChild("LbCountTimeTitle").GetComponent<UILabel>();

		LbBattleCount = ModeHeroPartyFormation.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleCount").GetComponent<UILabel>();
		
		PartyTabs = ModeHeroPartyFormation.FindChild("PartyTabs").GetComponent<UIButton_Tab>();
		PartyTabs.Init(0);
		// Level is stored as a string and parsed here. Below 20 only two party tabs show, from 20
		// to 39 three, and from 40 up all four.
		int curLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		if(curLevel < 20)
		{
			PartyTabs.transform.FindChild("PartyTab03").gameObject.SetActive(false);
			PartyTabs.transform.FindChild("PartyTab04").gameObject.SetActive(false);
		}
		else if(curLevel < 40)
		{
			PartyTabs.transform.FindChild("PartyTab04").gameObject.SetActive(false);
		}

		SpArenaTitleBG = ModeHeroPartyFormation.FindChild("SP_ArenaTitleBG").gameObject;

		// Both tables need the grids found above. InitGuildGiftTable also assigns LbGuildLand,
		// which the guild branch of SetModeUI writes.
		InitGiftStrTable();
		InitGuildGiftTable();

		Transform _tsFormation = ModeHeroPartyFormation.FindChild("Formation/Panel");

		for(int i=0; i<ArenaPartys.Length; ++i)
		{
			// Builds the names Formation_1 to Formation_4; the builder is emptied at the end of
			// each pass.
			sb.AppendFormat("Formation_{0}", i+1);
			ArenaPartys[i] = _tsFormation.FindChild(string.Format(sb.ToString())).GetComponent<FormationButton>();
			
			HeroDeckEffect[i] = ArenaPartys[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
			
			sb.Length = 0;
		}
		
		// EventDelegate.Set binds by method name, so renaming these handlers breaks the start
		// button without a compile error.
		HeroBattleEvent.Set(this, "OnClickModeBattleStart");
		TowerDefEvent.Set(this, "OnClickTowerDefStart");
		GuildTowerDefEvent.Set(this, "OnClickGuildTowerStart");
		// Shows deck 0 first; the party tabs switch decks later through OnClickSelectParty.
		InitArenaHeroInfo(0);
		
		// Both pools start with 20 inactive rows under the same GridRankList and grow by five
		// whenever a fill runs out.
		PrecacheItemRankList(SearchRange);
		PrecacheGuildMedalRank(SearchRange);

		bInitUI = true;
	}

	//=====================================================================================================
	public void SetModeUI(EModeUIType type)
	{
		UIType = type;

		bReqEnterData = false;

		InitArenaHeroInfo(0);
		ClearRankItemInfo();

		if(type == EModeUIType.HeroBattle)
		{
			PartyTabs.gameObject.SetActive(false);
			SpArenaTitleBG.SetActive(true);
			LbWinCount.gameObject.SetActive(true);

			// The listener list is cleared before adding, so only one start handler stays bound.
			BtOnStart.onClick.Clear();
			BtOnStart.onClick.Add(HeroBattleEvent);
			BtOnStart.SetState(UIButtonColor.State.Normal, true);
			BtOnStart.isEnabled = true;

			LbPartyFormDesc.text = Localization.Get("HeroModeDescription");
			LbRankTitle.text = Localization.Get("HeroModeRankTitle");
			LbBattleScoreTitle.text = Localization.Get("HeroModeScoreTitle");

			// Tab captions come from the keys HeroModeTab1, HeroModeTab2 and so on, one per tab
			// button; the other modes use their own key prefixes the same way.
			for(int i=0; i<HeroModeInfoTabs.Buttons.Length; ++i)
			{
				sb.AppendFormat("HeroModeTab{0}", i+1);
				HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
				sb.Length = 0;
			}

			SetHeroModeGiftData();
			PnDragGiftList.ResetPosition();
			LbBattleCount.gameObject.SetActive(false);

			LbCount.gameObject.SetActive(true);
			LbCountTime.gameObject.SetActive(true);
		}
		else if(type == EModeUIType.TowerDefence)
		{
			LbBattleCount.gameObject.SetActive(false);
			LbCount.gameObject.SetActive(true);
			LbCountTime.gameObject.SetActive(false);

			PartyTabs.gameObject.SetActive(true);
			// Re-selects the stored deck so the formation shows the deck that tower battles read.
			PartyTabs.ForceClickTab(Singleton<AccountInfo>.instance.currentDeckIndex);
			SpArenaTitleBG.SetActive(false);
			LbWinCount.gameObject.SetActive(false);
			
			BtOnStart.onClick.Clear();
			BtOnStart.onClick.Add(TowerDefEvent);
			
			LbPartyFormDesc.text = Localization.Get("TowerModeDescription");
			LbRankTitle.text = Localization.Get("HeroModeRankTitle");
			LbBattleScoreTitle.text = Localization.Get("TowerModeScoreTitle");

			SetTowerDefGiftData();
			for(int i=0; i<HeroModeInfoTabs.Buttons.Length; ++i)
			{
				sb.AppendFormat("TowerModeTab{0}", i+1);
				HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
				sb.Length = 0;
			}
			PnDragGiftList.ResetPosition();

			// With no boss HP left the start button is disabled, though the tower handler stays
			// bound.
			if(Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP > 0)
			{
				BtOnStart.isEnabled = true;
				BtOnStart.SetState(UIButtonColor.State.Normal, true);
			}
			else
			{
				BtOnStart.isEnabled = false;
				BtOnStart.SetState(UIButtonColor.State.Disabled, true);
			}
		}
		else if(type == EModeUIType.GuildTowerDefence)
		{
			LbBattleCount.gameObject.SetActive(true);
			LbCount.gameObject.SetActive(false);
			LbCountTime.gameObject.SetActive(false);

			PartyTabs.gameObject.SetActive(true);
			PartyTabs.ForceClickTab(Singleton<AccountInfo>.instance.currentDeckIndex);

			SpArenaTitleBG.SetActive(false);
			LbWinCount.gameObject.SetActive(false);

			LbPartyFormDesc.text = string.Empty;
			LbRankTitle.text = Localization.Get("GuildTowerRankTitle");
			LbBattleScoreTitle.text = Localization.Get("GuildTowerScoreTitle");
			
			for(int i=0; i<HeroModeInfoTabs.Buttons.Length; ++i)
			{
				sb.AppendFormat("GuildTowerModeTab{0}", i+1);
				HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
				sb.Length = 0;
			}
			SetGuildTowerGiftData();
			PnDragGiftList.ResetPosition();
			PnDragGiftList.DisableSpring();

			// Start is enabled only when the guild may play and the land shown is the guild's
			// currently selected land. Otherwise the button is disabled and its listeners are left
			// as they were.
			if(Singleton<AccountInfo>.instance.IsCanPlayGuildDominionMode() && Singleton<AccountInfo>.instance.Guild.SelectedCurLandNumber == GuildLandIndex)
			{
				BtOnStart.isEnabled = true;
				BtOnStart.SetState(UIButtonColor.State.Normal, true);
				
				BtOnStart.onClick.Clear();
				BtOnStart.onClick.Add(GuildTowerDefEvent);
			}
			else
			{
				BtOnStart.isEnabled = false;
				BtOnStart.SetState(UIButtonColor.State.Disabled, true);
			}

			// Names the land on the guild reward sheet; the shared Utility builder is reset
			// afterwards.
			LbGuildLand.text = Utility.Game.GetDominionModeLandName(GuildLandIndex);
			Utility.Game.stringBuilder.Length = 0;
		}

		// Points the ranking protocol's per-row callbacks at this UI, so guild and medal rows are
		// written into GuildList and GuildMedalList while a response is handled.
		RankSearchPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		if(RankSearchPtc != null)
		{
			RankSearchPtc.GuildMedalDele = SetGuildMedalInfo;
			RankSearchPtc.GuildRankDele = SetGuildRankInfo;
		}

		HeroModeInfoTabs.ForceClickTab(0);
	}
	//=====================================================================================================

	void OnEnable()
	{
		if(!bInitUI)
			return;

		bNext = true;
		ClearRankItemInfo();
		
		ClearGuildMedalRank();
		ClearGuildRank();

		if(PopupUI_Tutorial2.bStartingNow)
		{
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), AckTutorial, AckTutorial);
		}

		StartCoroutine(UpdateDrag());
	}

	/// <summary>
	/// Advances the tutorial only when the update request succeeded; the same method is passed as
	/// both the success and the failure callback.
	/// </summary>
	void AckTutorial(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}
	}

	/// <summary>
	/// Fills the stats for the current mode after an enter response. Outside the tutorial, a
	/// failure or a hidden screen stops here; during the tutorial it runs whatever the error code.
	/// </summary>
	void AckEnterHeroMode(int iErrorCode)
	{
		if(!PopupUI_Tutorial2.bStartingNow)
		{
			if (iErrorCode != 0 || gameObject.activeSelf == false)
				return;
		}

		switch(UIType)
		{
		case EModeUIType.HeroBattle:
			InitHeroBattleUI();
			break;
		case EModeUIType.GuildTowerDefence:
			InitDominionModeUI();
			break;
		case EModeUIType.TowerDefence:
			InitBossDefModeUI();
			break;
		}
	}

	/// <summary>
	/// Callback of the win-point popup. On confirm the score label shows Point plus WinPoint,
	/// replacing the Point-only text that InitHeroBattleUI wrote.
	/// </summary>
	void HeroBattleWinPointConfirm(bool bResult)
	{
		if(bResult == true)
		{
			sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.battleInfo.Point + ModeInfoPtc.WinPoint);
			LbBattlePoint.text = sb.ToString();
			sb.Length = 0;
		}
	}

	/// <summary>
	/// Entries are shown as two-digit count over max (3 of 5 reads 03/05). The refill countdown
	/// starts only while the count is below the max.
	/// </summary>
	void InitHeroBattleUI()
	{
		// 전투 입장할 수 있는 횟수
		sb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.HeroBattleCount, Singleton<AccountInfo>.instance.Account.HeroBattleMax);
		LbCount.text = sb.ToString();
		sb.Length = 0;
		
		if( Singleton<AccountInfo>.instance.Account.HeroBattleCount >= Singleton<AccountInfo>.instance.Account.HeroBattleMax)
		{
			LbCountTime.text = "MAX";
		}
		else
		{
			StartCoroutine(TickUpdate());
		}
		
		sb.AppendFormat(Localization.Get("HeroModeCount"), ModeInfoPtc.battleInfo.WinCount);
		LbWinCount.text = sb.ToString();
		sb.Length = 0;
		
		// 전투 점수 승리 보상 포인트 합산
		if(ModeInfoPtc.WinPoint > 0)
		{
			// The popup and the GetPoint request are issued together, and the request is sent
			// without callbacks.
			sb.AppendFormat(Localization.Get("HeroAIPoint"), Localization.Get("UITopInfoHeroBattle"), (ModeInfoPtc.WinPoint/3), ModeInfoPtc.WinPoint);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), HeroBattleWinPointConfirm);
			sb.Length = 0;
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_HeroBattleGetPoint));
		}
		
		sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.battleInfo.Point);
		LbBattlePoint.text = sb.ToString();
		sb.Length = 0;
		
		// A rank of 0 shows a dash instead of rank and percentile; the other two stat views follow
		// the same rule.
		if(ModeInfoPtc.battleInfo.Rank == 0)
		{
			sb.AppendFormat("-");
		}
		else
		{
			sb.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), ModeInfoPtc.battleInfo.Rank, ModeInfoPtc.battleInfo.RankPer);
		}

		LbRank.text = sb.ToString();
		sb.Length = 0;
	}
	
	/// <summary>
	/// For tower defence, WinPoint is handed to the world boss view instead of a message box.
	/// </summary>
	void InitBossDefModeUI()
	{
		if (ModeInfoPtc.WinPoint > 0)
		{
			Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.OpenWindow(PopupUI_GuildRaidBossView.EUIType.WorldBoss, ModeInfoPtc.WinPoint);
		}
		
		sb.Length = 0;
		// Remaining entries are the daily cap minus today's plays, which are parsed from a string;
		// the cap itself is the second value.
		sb.AppendFormat(Localization.Get("TowerEnterCount"), Utility.Game.BOSS_DEF_JOIN_COUNT_MAX - int.Parse(Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day), Utility.Game.BOSS_DEF_JOIN_COUNT_MAX);
		LbCount.text = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.battleInfo.Point);
		LbBattlePoint.text = sb.ToString();
		sb.Length = 0;
		
		if(ModeInfoPtc.battleInfo.Rank == 0)
		{
			sb.AppendFormat("-");
		}
		else
		{
			sb.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), ModeInfoPtc.battleInfo.Rank, ModeInfoPtc.battleInfo.RankPer);
		}
		
		LbRank.text = sb.ToString();
		sb.Length = 0;
		
		// The clear result left on the TowerDefenceEnd protocol yields at most one popup.
		// Resetting it to NoClear keeps the popup from repeating the next time this view is drawn.
		WebProtocol_TowerDefenceEnd towerDefEnd = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd)) as WebProtocol_TowerDefenceEnd;
		if(towerDefEnd != null)
		{
			if(towerDefEnd.eGameClearState == WebProtocol_TowerDefenceEnd.EGameClearState.AlreadyClear)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerModeAlreadyClear"));
			}
			else if(towerDefEnd.eGameClearState == WebProtocol_TowerDefenceEnd.EGameClearState.Clear)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerModeClear"));
			}
			
			towerDefEnd.eGameClearState = WebProtocol_TowerDefenceEnd.EGameClearState.NoClear;
		}
	}

	/// <summary>
	/// Guild mode stats: opens the boss view for the protocol's map, then draws entries, guild
	/// points and guild rank. Nothing is drawn when the dominion protocol is missing.
	/// </summary>
	void InitDominionModeUI()
	{
		WebProtocol_DominionMode _dmProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
		if(_dmProtocol != null)
		{
			Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.OpenWindow(PopupUI_GuildRaidBossView.EUIType.Dominion, _dmProtocol.MapIndex);

			//진입 횟수 표기
			if(Singleton<AccountInfo>.instance.Guild != null)
			{
				sb.AppendFormat(Localization.Get("TowerEnterCount"),
				                Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum, Singleton<AccountInfo>.instance.Guild.GuildRaidMaxJoinCount);
			}
			else
			{
				// Without a guild object, a fixed 5 is shown as the entry maximum.
				sb.AppendFormat(Localization.Get("TowerEnterCount"),
				                Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum, 5);
			}
			LbBattleCount.text = sb.ToString();
			sb.Length = 0;
			
			// 보스 킬 보상
			if(bOpenGuildRaidBossKill)
			{
				Singleton_PrefabUI<PopupMessageBox_GuildRaidResult>.instance.OpenMessageBox(null);
				bOpenGuildRaidBossKill = false;
			}
			
			sb.AppendFormat(Localization.Get("HeroModeItemPoint"), Singleton<AccountInfo>.instance.Guild.gtdPoint);
			LbBattlePoint.text = sb.ToString();
			sb.Length = 0;
			
			if(Singleton<AccountInfo>.instance.Guild.Ranking == 0)
			{
				sb.AppendFormat("-");
			}
			else
			{
				sb.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), Singleton<AccountInfo>.instance.Guild.Ranking, Singleton<AccountInfo>.instance.Guild.RankingRate);
			}
			
			LbRank.text = sb.ToString();
			sb.Length = 0;
			
			if(PopupMessageBox_GuildMemberRank.bCanRunPopup)
			{
				Singleton_PrefabUI<PopupMessageBox_GuildMemberRank>.instance.OpenMessageBox(null);
			}
		}
	}

	/// <summary>
	/// Shows the gift panel for tab 0 and the rank panel otherwise, loads the tab's list, then
	/// records the tab. CurrentTabIndex is written after the load, so the Click handlers still see
	/// the previous tab and skip reloading the same one.
	/// </summary>
	public void OnClickModeInfoTab(int TabIdx, int OldTabIdx)
	{
		if(!bInitUI) return;

		switch((EModeHeroInfoTab)TabIdx)
		{
		case EModeHeroInfoTab.Gift:
			PnGiftListBG.SetActive(true);
			PnDragGiftList.gameObject.SetActive(true);
			PnRankListBG.SetActive(false);
			PnDragRankList.gameObject.SetActive(false);
			break;
		case EModeHeroInfoTab.TotalRank:
			PnGiftListBG.SetActive(false);
			PnDragGiftList.gameObject.SetActive(false);
			PnRankListBG.SetActive(true);
			PnDragRankList.gameObject.SetActive(true);
			ClickTabTotalRank();
			break;
		case EModeHeroInfoTab.FriendRank:
			PnGiftListBG.SetActive(false);
			PnDragGiftList.gameObject.SetActive(false);
			PnRankListBG.SetActive(true);
			PnDragRankList.gameObject.SetActive(true);
			ClickTabFriendRank();
			break;
		case EModeHeroInfoTab.LastRankInfo:
			PnGiftListBG.SetActive(false);
			PnDragGiftList.gameObject.SetActive(false);
			PnRankListBG.SetActive(true);
			PnDragRankList.gameObject.SetActive(true);
			ClickTabLastRank();
			break;
		}
		CurrentTabIndex = TabIdx;
	}

	/// <summary>
	/// Builds the 15 rank labels and instantiates 15 inactive gift rows. From entry 6 on, the bands
	/// step by ten: TableIdx 11, 21 … 91 gives 11~20% up to 91~100%. The row count must stay at 15,
	/// because the gift setup methods index 15-entry arrays by child index.
	/// </summary>
	private void InitGiftStrTable()
	{
		GiftRange[0] = string.Format(Localization.Get("Rank"), 1);
		sb.AppendFormat(Localization.Get("Rank"), 2);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), SearchRange);
		GiftRange[1] = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("Rank"), 21);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), 100);
		GiftRange[2] = sb.ToString();
		sb.Length = 0;
		
		GiftRange[3] = "0~1%";
		GiftRange[4] = "2~5%";
		GiftRange[5] = "6~10%";
		int TableIdx = 11;
		for(int i=6; i<15; ++i)
		{
			GiftRange[i] = string.Format("{0}~{1}%", TableIdx, TableIdx+9);
			TableIdx += 10;
		}
		
		for(int i=0; i<15; ++i)
		{
			GameObject wrapItem = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGift"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform itemTransform = wrapItem.transform;
			itemTransform.parent = GridGiftList.transform;
			itemTransform.localPosition = Vector3.zero;
			itemTransform.localRotation = Quaternion.identity;
			itemTransform.localScale = Vector3.one;
			// SendMessage calls InitUI, with false as its argument, on every script of the row.
			wrapItem.SendMessage("InitUI", false);
			wrapItem.SetActive(false);
		}
	}

	#region GuildTowerDef_Init
	/// <summary>
	/// Land name label on the guild reward sheet, assigned in InitGuildGiftTable.
	/// </summary>
	UILabel LbGuildLand;
	/// <summary>
	/// Fills the single guild tower reward sheet with 11 rank rows: rank 1, nine ranges from the
	/// min and max arrays, and the last max with RankUnder. The first six rows name a localized
	/// medal box (GuildMedal01 to GuildMedal06), and the rest show a dash.
	/// </summary>
	private void InitGuildGiftTable()
	{
		string[] RankStr = new string[11];
		// Each value packs two digits that become a star range, tens then ones: 56 shows 5~6★, and
		// 1 shows just 1★ because 1/10 is 0, so no range prefix is added.
		int[] boxTicketCountByRank = new int[]{56, 46, 36, 35, 25, 24, 14, 13, 13, 12, 1};

		RankStr[0] = string.Format(Localization.Get("Rank"), 1);
		int[] rankRangeMinArr = new int []{2, 6, 16, 41, 71, 101, 131, 161, 201};
		int[] rankRangeMaxArr = new int []{5, 15, 40, 70, 100, 130, 161, 200, 250};
		int[] arrMedalPotionReward = new int[]{1000, 800, 700, 600, 500, 400, 300, 250, 200, 150, 100};
		
		// i is kept after the loop, where it ends at 9, so the RankUnder label lands in
		// RankStr[10].
		int i=0;
		for(; i<rankRangeMinArr.Length; ++i)
		{
			sb.AppendFormat(Localization.Get("Rank"), rankRangeMinArr[i]);
			sb.Append("~");
			sb.AppendFormat(Localization.Get("Rank"), rankRangeMaxArr[i]);
			RankStr[i+1] = sb.ToString();
			sb.Length = 0;
		}
		
		sb.AppendFormat(Localization.Get("RankUnder"), rankRangeMaxArr[rankRangeMaxArr.Length-1]);
		RankStr[i+1] = sb.ToString();
		sb.Length = 0;

		string[] medalBoxReward = new string[6];
		for(i=0; i<medalBoxReward.Length; ++i)
		{
			sb.AppendFormat("GuildMedal0{0}", i+1);
			medalBoxReward[i] = Localization.Get(sb.ToString());
			sb.Length = 0;
		}

		GameObject wrapItem = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGift_GuildTower"), Vector3.zero, Quaternion.identity) as GameObject;
		Transform itemTransform = wrapItem.transform;
		itemTransform.parent = GridTowerGiftList.transform;
		itemTransform.localPosition = Vector3.zero;
		itemTransform.localRotation = Quaternion.identity;
		itemTransform.localScale = Vector3.one;

		LbGuildLand = wrapItem.transform.FindChild("LbGuildLand").GetComponent<UILabel>();

		// Children named Rank01 to Rank11 match the 11 entries of RankStr, boxTicketCountByRank
		// and arrMedalPotionReward.
		for(i=0; i<11; ++i)
		{
			sb.AppendFormat("Rank{0:D2}", i+1);
			UnityEngine.Transform _tsRankUI = wrapItem.transform.FindChild(sb.ToString());
			sb.Length = 0;

			UILabel LbTitle = _tsRankUI.FindChild("LbTitle").GetComponent<UILabel>();
			sb.AppendFormat(Localization.Get("GuildGiftItemTitle"), i+1, RankStr[i]);
			LbTitle.text = sb.ToString();
			sb.Length = 0;

			UILabel LbGuildGift = _tsRankUI.FindChild("LbGuildGift").GetComponent<UILabel>();
			if(i < medalBoxReward.Length)
			{
				sb.AppendFormat(Localization.Get("GuildTowerGiftMedal"), medalBoxReward[i]);
			}
			else
			{
				sb.AppendFormat(Localization.Get("GuildTowerGiftMedal"), "-");
			}
			LbGuildGift.text = sb.ToString();
			sb.Length = 0;

			UILabel LbMemberGift = _tsRankUI.FindChild("LbMemberGift").GetComponent<UILabel>();
			UILabel LbMemberGift2 = _tsRankUI.FindChild("LbMemberGift2").GetComponent<UILabel>();
			UILabel LbMemberGift3 = _tsRankUI.FindChild("LbMemberGift3").GetComponent<UILabel>();

			if(i < RankStr.Length)
			{
				if(boxTicketCountByRank[i]/10 > 0)
				{
					sb.Append((boxTicketCountByRank[i]/10).ToString());
					sb.Append("~");
				}
				sb.AppendFormat("{0}★", (boxTicketCountByRank[i]%10));
				string boxTicketCount = sb.ToString();
				sb.Length = 0;
		
				sb.AppendFormat(Localization.Get("GuildTowerTicketDesc"), i+1, boxTicketCount);
				LbMemberGift.text = sb.ToString();
				sb.Length = 0;

			}

			sb.AppendFormat(Localization.Get("GuildTowerTicketDesc2"), i+1);
			LbMemberGift2.text = sb.ToString();
			sb.Length = 0;

			// The potion reward label is filled in but then hidden.
			sb.AppendFormat(Localization.Get("GuildChampLeagueGiftReward"), arrMedalPotionReward[i]);
			LbMemberGift3.text = sb.ToString();
			LbMemberGift3.gameObject.SetActive(false);
			sb.Length = 0;

		}
	}
	#endregion

	/// <summary>
	/// Shows the hero battle table: row i gets number i+1, AttackGift[i] and GiftRange[i]. Ranges 1
	/// and 2 are first reset to 2~20 and 21~100, since tower mode overwrites them.
	/// </summary>
	private void SetHeroModeGiftData()
	{
		GridGiftList.gameObject.SetActive(true);
		GridTowerGiftList.gameObject.SetActive(false);

		string[] AttackGift = new string[]{"x2100", "x1400", "x1050", "x700", "x490",
			"x350", "x210", "x140", "x105", "x70", "x35", "x28", "x21", "x14", "x7"};

		sb.AppendFormat(Localization.Get("Rank"), 2);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), SearchRange);
		GiftRange[1] = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("Rank"), 21);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), 100);
		GiftRange[2] = sb.ToString();
		sb.Length = 0;
		
		// Fixed row height; repositionNow makes NGUI lay out the grid again on its next update.
		GridGiftList.cellHeight = 52f;

		for(int i=0; i<GridGiftList.transform.childCount; ++i)
		{
			GameObject giftUI = GridGiftList.transform.GetChild(i).gameObject;
			giftUI.SetActive(true);
			giftUI.GetComponent<UIModeGiftItem>().SetHeroBattleData((i+1).ToString(), AttackGift[i], GiftRange[i]);
		}
		
		GridGiftList.repositionNow = true;
	}



	/// <summary>
	/// Tower mode reuses the 15 gift rows with ranges 2~10 and 11~100. Each TowerGift value is
	/// split into tens and ones for the ticket text, so 46 passes 4 and 6 and 12 passes 1 and 2.
	/// </summary>
	private void SetTowerDefGiftData()
	{
		GridGiftList.gameObject.SetActive(true);
		GridTowerGiftList.gameObject.SetActive(false);
		
		sb.AppendFormat(Localization.Get("Rank"), 2);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), 10);
		GiftRange[1] = sb.ToString();
		sb.Length = 0;
		
		sb.AppendFormat(Localization.Get("Rank"), 11);
		sb.Append("~");
		sb.AppendFormat(Localization.Get("Rank"), 100);
		GiftRange[2] = sb.ToString();
		sb.Length = 0;
		
		int[] TowerGift = new int[]{46, 46, 46, 35, 35, 35, 25, 25, 25, 25, 14, 14, 13, 13, 12};
		
		GridGiftList.cellHeight = 52f;
		for(int i=0; i<GridGiftList.transform.childCount; ++i)
		{
			GameObject giftUI = GridGiftList.transform.GetChild(i).gameObject;
			giftUI.SetActive(true);

			sb.AppendFormat(Localization.Get("TowerTicketDesc"), i+1, TowerGift[i]/10,  TowerGift[i]%10);
			giftUI.GetComponent<UIModeGiftItem>().SetTowerData((i+1).ToString(), sb.ToString(), GiftRange[i]);
			sb.Length = 0;
		}
		
		GridGiftList.repositionNow = true;
	}

	/// <summary>
	/// Guild mode swaps to the separate sheet built in InitGuildGiftTable.
	/// </summary>
	private void SetGuildTowerGiftData()
	{
		GridGiftList.gameObject.SetActive(false);
		GridTowerGiftList.gameObject.SetActive(true);
	}

	private void ClearRankGiftItemInfo()
	{
		
	}

	//=====================================================================================================
	private void InitArenaHeroInfo(int DeckNum)
	{
		Singleton<AccountInfo>.instance.UpdatePartySynergy(DeckNum);
		for(int i=0; i<ArenaPartys.Length; ++i)
		{
			HeroInfo _hInfo = Singleton<AccountInfo>.instance.GetHero(DeckNum, i);
			ArenaPartys[i].SetHeroInfo(_hInfo);
			
			if(Singleton<AccountInfo>.instance.GetHeroPartySynergy(DeckNum, i))
			{
				HeroDeckEffect[i].SetActive(true);
			}
			else if(HeroDeckEffect[i].activeSelf)
			{
				HeroDeckEffect[i].SetActive(false);
			}
		}
	}
	//=====================================================================================================

	public void OnClickVisitFriend(string UID, string NickName)
	{
		VisitUI.ActiveFriendVisitUI(UID, NickName);
	}
	
	/// <summary>
	/// Adds Count inactive rank rows under GridRankList, gives each this object through InitUI, and
	/// appends them to RankItemList.
	/// </summary>
	private void PrecacheItemRankList(int Count)
	{
		for(int i=0; i<Count; ++i)
		{
			GameObject wrapItem = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoRank"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform itemTransform = wrapItem.transform;
			itemTransform.parent = GridRankList.transform;
			itemTransform.localPosition = Vector3.zero;
			itemTransform.localRotation = Quaternion.identity;
			itemTransform.localScale = Vector3.one;
			HeroModeRankItem wrapItemScript = wrapItem.GetComponent<HeroModeRankItem>();
			wrapItemScript.InitUI(gameObject);
			RankItemList.Add(wrapItemScript);
			wrapItem.SetActive(false);
		}
	}
	
	/// <summary>
	/// Activates and fills the next free pooled row. When every row is in use (ActiveItemCount
	/// equals the count), five more are added first, so the pool only grows and indexing stays in
	/// range.
	/// </summary>
	private void SetRankItemInfo(UserRankInfo rInfo, int Rank, bool bMyInfo = false)
	{
		if(ActiveItemCount > RankItemList.Count - 1)
		{
			PrecacheItemRankList(5);
		}
		
		RankItemList[ActiveItemCount].gameObject.SetActive(true);
		RankItemList[ActiveItemCount].SetData(rInfo, Rank, bMyInfo);
		ActiveItemCount++;
	}

	/// <summary>
	/// Guild member variant. The icon name comes from the member's hero resource and stays empty
	/// when that resource is not found.
	/// </summary>
	private void SetDataValue(FriendInfo fInfo, int Rank, int Point, int GuildLandIndex)
	{
		if(ActiveItemCount > RankItemList.Count - 1)
		{
			PrecacheItemRankList(5);
		}

		RankItemList[ActiveItemCount].gameObject.SetActive(true);

		string IconName = "";
		ResCreature creature = ResouceManager.instance.GetRes(fInfo.HeroResIdx);
		if(creature != null)
		{
			IconName = creature.IconName;
		}
		RankItemList[ActiveItemCount].SetDataValue(fInfo.UID, IconName, fInfo.NickName, fInfo.Level, Rank, Point, GuildLandIndex);
		
		ActiveItemCount++;
	}

	/// <summary>
	/// Hides only the rows in use and resets the count; the rows stay pooled for reuse.
	/// </summary>
	private void ClearRankItemInfo()
	{
		for(int i=0; i<ActiveItemCount; ++i)
		{
			RankItemList[i].gameObject.SetActive(false);
		}
		
		ActiveItemCount = 0;
	}

	#region GuildTowerDefenceStart
	/// <summary>
	/// Opens the guild party select popup; its callback starts the battle on success.
	/// </summary>
	public void OnClickGuildTowerStart()
	{
		Singleton_PrefabUI<PopupUI_GuildTowerSelectParty>.instance.OpenWindow(AckStartGuildTower);
	}

	/// <summary>
	/// On success, loads the map named by the dominion protocol. A missing protocol or map stops
	/// without a message.
	/// </summary>
	void AckStartGuildTower(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

			WebProtocol_DominionMode _dmProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
			if(_dmProtocol != null)
			{
				ResMap map = ResouceManager.instance.GetResMap(_dmProtocol.MapIndex);
				if(map == null)
					return;

				// Spawn data, scene map info and loading info are all set before the Loading scene
				// is requested.
				Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
				
				SceneController.SetMapInfo(map, SceneController.EBattleMode.GuildTowerDefence);
				LoadingController.SetLoadSceneInfo(map);
				Application.LoadLevel("Loading");
			}
		}
	}
	#endregion

	/// <summary>
	/// Tower defence start flow: daily cap check, valid current deck, monster info popup, party
	/// select popup, then RequestTowerDefenceStart. Each step ends the flow on failure or cancel.
	/// </summary>
	public void OnClickTowerDefStart()
	{
		if(int.Parse(Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day) >= Utility.Game.BOSS_DEF_JOIN_COUNT_MAX)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerDefenceStartError"));
			return;
		}

		DeckInfo _hDeck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		if(_hDeck.IsValid() == false)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"));
			return;
		}

		Singleton_PrefabUI<PopupMessageBox_MonsterInfo>.instance.OpenMessageBox(Localization.Get("TowerModeStart"), PopupMessageBox_MonsterInfo.EMapType.TowerDefence,
		                                                                        CallbackTowerStartStep1);
	}

	void CallbackTowerStartStep1(bool bResult)
	{
		if(bResult == false)
			return;

		Singleton_PrefabUI<PopupUI_TowerDefSelectParty>.instance.OpenWindow(CallbackTowerStartStep2);
	}

	void CallbackTowerStartStep2(bool bResult)
	{
		if(bResult)
		{
			RequestTowerDefenceStart();
		}
	}

	/// <summary>
	/// Sends GameStart on the tower start protocol, with one method as both success and failure
	/// callback.
	/// </summary>
	void RequestTowerDefenceStart()
	{
		WebProtocol_TowerDefenceStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceStart)) as WebProtocol_TowerDefenceStart;
		if(ptc != null)
		{
			ptc.reqType = WebProtocol_TowerDefenceStart.EReqType.GameStart;
			ptc.Request(AckTowerDefenceStart, AckTowerDefenceStart);
		}
	}

	/// <summary>
	/// Confirm resends the tower start request; cancel finds MainLobbyController in the scene and
	/// opens its hero screen.
	/// </summary>
	void MessageBoxCallBack_FullHero(bool bResult)
	{
		if(bResult)
		{
			// 팝업 확인 리퀘스트 전송
			RequestTowerDefenceStart();
		}
		else
		{
			GameObject _goLobbyCon = GameObject.Find("MainLobbyController");
			if(_goLobbyCon != null)
			{
				MainLobbyController _mlCon = _goLobbyCon.GetComponent<MainLobbyController>();
				if(_mlCon != null)
				{
					_mlCon.ButtonClick_Hero();
				}
			}
		}

	}
	
	/// <summary>
	/// Confirm resends the tower start request; cancel finds MainLobbyController and opens its item
	/// management screen.
	/// </summary>
	void MessageBoxCallBack_FullItem(bool bResult)
	{
		if(bResult)
		{
			// 팝업 확인 리퀘스트 전송
			RequestTowerDefenceStart();
		}
		else
		{
			GameObject _goLobbyCon = GameObject.Find("MainLobbyController");
			if(_goLobbyCon != null)
			{
				MainLobbyController _mlCon = _goLobbyCon.GetComponent<MainLobbyController>();
				if(_mlCon != null)
				{
					_mlCon.OnClickItemMng();
				}
			}
		}
	}

	/// <summary>
	/// On success, parses the map index string from the start protocol (0 if the protocol is
	/// missing) and loads that map. On a WorldBossIsDead failure, SetModeUI rebuilds the screen for
	/// the same mode, which disables start when boss HP is 0.
	/// </summary>
	void AckTowerDefenceStart(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
			int Mapidx = 0;
			
			WebProtocol_TowerDefenceStart towerDefStartReq = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceStart)) as WebProtocol_TowerDefenceStart;
			if(towerDefStartReq != null)
			{
				Mapidx = int.Parse(towerDefStartReq.mapIndex);
			}
			
			ResMap map = ResouceManager.instance.GetResMap(Mapidx);
			if(map == null)
				return;
			
			Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
			
			SceneController.SetMapInfo(map, SceneController.EBattleMode.TowerDefence);
			LoadingController.SetLoadSceneInfo(map);
			Application.LoadLevel("Loading");
		}
		else
		{
			WebProtocol_TowerDefenceStart _ptcTowerDef = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceStart)) as WebProtocol_TowerDefenceStart;
			if(_ptcTowerDef != null)
			{
				// Boss가 죽어 있을 경우, 타워전 UI를 다시 Load 하도록 한다
				if(_ptcTowerDef.reason == WebProtocol_TowerDefenceStart.FailedReason.WorldBossIsDead)
				{
					SetModeUI(UIType);
				}
			}
		}
	}

	/// <summary>
	/// Needs at least one entry and all four slots of deck 0 filled; this check always reads deck
	/// 0, whatever the party tabs hold.
	/// </summary>
	public void OnClickModeBattleStart()
	{
		if(Singleton<AccountInfo>.instance.Account.HeroBattleCount <= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"));
			return;
		}
		
		for(int i=0; i<ArenaPartys.Length; ++i)
		{
			HeroInfo _hInfo = Singleton<AccountInfo>.instance.GetHero(0, i);
			if(_hInfo == null)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroModeStartPopupErrorHeroNum"));
				return;
			}
		}

		// The confirm box plays the combat entrance sound.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("HeroModeStartPopup"), ModeBattleStartConfirm,
		                                                        null, null, null, TextAlignment.Center, "sound_Ui_lobby_combat_entrance");
	}
	
	/// <summary>
	/// Requests map 1001 as a non-friend battle. AckHeroBattleStart loads the same map index, so
	/// the two values must change together.
	/// </summary>
	void ModeBattleStartConfirm(bool bResult)
	{
		if(bResult == true)
		{
			WebProtocol_HeroBattleStart HeroStartPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart)) as WebProtocol_HeroBattleStart;
			if(HeroStartPtc != null)
			{
				HeroStartPtc.bIsFriendBattle = false;
				HeroStartPtc.mapIndex = "1001";
				HeroStartPtc.Request(AckHeroBattleStart, AckHeroBattleStart);
			}
		}
	}
	
	void AckHeroBattleStart(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			ResMap map = ResouceManager.instance.GetResMap(1001);
			if(map == null)
				return;
			
			SceneController.SetMapInfo(map, SceneController.EBattleMode.HeroVS);
			LoadingController.SetLoadSceneInfo(map);
			Application.LoadLevel("Loading");
		}
	}

	/// <summary>
	/// Party tab callback: stores the deck as the current one, which the tower start reads, and
	/// redraws the formation.
	/// </summary>
	public void OnClickSelectParty(int TabIdx, int OldTabIdx)
	{
		Singleton<AccountInfo>.instance.currentDeckIndex = TabIdx;
		InitArenaHeroInfo(TabIdx);
	}




	# region FORCLAN
	/// <summary>
	/// Guild member order: higher GtdPoint first, then higher level, then nickname by
	/// string.Compare, which is culture-sensitive. Members equal on all three compare as 0.
	/// </summary>
	private int SortGuildMemberList(GuildUserInfo g1, GuildUserInfo g2)
	{
		if(g1.GtdPoint > g2.GtdPoint)
			return -1;

		if(g1.GtdPoint < g2.GtdPoint)
			return 1;

		// 레벨
		if(g1.fInfo.Level > g2.fInfo.Level)
			return -1;

		if(g1.fInfo.Level < g2.fInfo.Level)
			return 1;

		// 닉네임
		return string.Compare(g1.fInfo.NickName, g2.fInfo.NickName);
	}

	/// <summary>
	/// Guild members copied from the account's guild user list and sorted; SetGuildUserRank pages
	/// through them locally.
	/// </summary>
	List<GuildUserInfo> GuildMemberList = new List<GuildUserInfo>();
	/// <summary>
	/// Loads the first page of the total ranking. In guild mode no request is sent: members are
	/// sorted locally and shown 20 at a time. Other modes request ranks 1 to 20 for all users.
	/// </summary>
	void ClickTabTotalRank()
	{
		if(CurrentTabIndex == 1)
			return;

		bNext = true;
		ClearRankItemInfo();
		
		RankSearchPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		if(RankSearchPtc != null)
		{
			GridRankList.cellHeight = 52f;
			
			bGetList = true;
			RankRange = 1;
			if(UIType == EModeUIType.GuildTowerDefence)
			{
				ClearGuildRank();
				ClearGuildMedalRank();

				GuildMemberList.Clear();
				foreach(KeyValuePair<string, GuildUserInfo> _pair in Singleton<AccountInfo>.instance.Guild.userList)
				{
					GuildMemberList.Add(_pair.Value);
				}

				GuildMemberList.Sort(SortGuildMemberList);
				SetGuildUserRank();
			}
			else
			{
				ClearGuildRank();
				RankSearchPtc.rankType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
				RankSearchPtc.rangeMin = RankRange;
				RankSearchPtc.rangeMax = RankRange + (SearchRange-1);
				RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
				RankSearchPtc.Request(AckTotalSearchRank, AckTotalSearchRank);
			}
		}
	}

	/// <summary>
	/// Shows the members that exist at indexes RankRange-1 to RankRange+18; with RankRange 21 and
	/// 25 members it shows ranks 21 to 25. Every row gets the guild's last selected land number.
	/// </summary>
	void SetGuildUserRank()
	{
		for(int i=RankRange-1; i<RankRange+(SearchRange-1); ++i)
		{
			if( i<0 || i >= GuildMemberList.Count)
				continue;

			SetDataValue(GuildMemberList[i].fInfo, i+1, GuildMemberList[i].GtdPoint, Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber);
		}
		
		GridRankList.repositionNow = true;
		PnDragRankList.ResetPosition();
		PnDragRankList.DisableSpring();
		
		if(bNext == true)
		{
			PnDragRankList.SetDragAmount(0f, 0f, false);
		}
		else
		{
			PnDragRankList.SetDragAmount(0f, 1f, false);
		}
		
		// Example: 20 rows of 52 and a clip height of 400 give 52*21-400 = 692, so LastDragPos is
		// -692. A list shorter than the panel yields 0 or more, and UpdateDrag then never pages
		// forward.
		LastDragPos = GridRankList.cellHeight * (ActiveItemCount+1) - PnDragRankList.panel.finalClipRegion.w;
		LastDragPos *= -1;
		
		bGetList = false;
	}

	/// <summary>
	/// Adds each returned user with the server's rank, then clears the protocol's list so that a
	/// later ack cannot add the same users again. bGetList is cleared even on error, so paging can
	/// resume.
	/// </summary>
	private void AckTotalSearchRank(int iErrorCode)
	{
		if(iErrorCode == 0 && RankSearchPtc != null)
		{
			for(int i=0; i<RankSearchPtc.RankList.Count; ++i)
			{
				SetRankItemInfo(RankSearchPtc.RankList[i], RankSearchPtc.RankList[i].Rank);
			}
			
			GridRankList.repositionNow = true;
			PnDragRankList.ResetPosition();
			PnDragRankList.DisableSpring();
			RankSearchPtc.RankList.Clear();
			
			if(bNext == true)
			{
				PnDragRankList.SetDragAmount(0f, 0f, false);
			}
			else
			{
				PnDragRankList.SetDragAmount(0f, 1f, false);
			}
			
			LastDragPos = GridRankList.cellHeight * (ActiveItemCount+1) - PnDragRankList.panel.finalClipRegion.w;
			LastDragPos *= -1;
		}
		bGetList = false;
	}
	
	/// <summary>
	/// The second tab differs per mode: guild mode requests the guild ranking of the current land,
	/// hero battle requests friends only, and tower defence requests land state and shows land
	/// ranks.
	/// </summary>
	void ClickTabFriendRank()
	{
		if(CurrentTabIndex == 2)
			return;

		bNext = true;
		ClearRankItemInfo();
		
		RankSearchPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		if(RankSearchPtc != null)
		{
			GridRankList.cellHeight = 52f;
			
			bGetList = true;
			RankRange = 1;
			RankSearchPtc.rangeMin = RankRange;
			RankSearchPtc.rangeMax = RankRange + (SearchRange-1);

			if(UIType == EModeUIType.GuildTowerDefence)
			{
				ClearGuildRank();
				ClearGuildMedalRank();
				RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
				RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
				RankSearchPtc.LandIndex = CurGuildLandIndex;
				RankSearchPtc.Request(AckSearchMedalRank, AckSearchMedalRank);
			}
			else
			{
				if((int)UIType == (int)EModeUIType.HeroBattle)
				{
					RankSearchPtc.rankType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
					RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
					RankSearchPtc.Request(AckSearchFriendRank, AckSearchFriendRank);
				}
				else
				{
					WebProtocol_DominionMode _dmProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
					if(_dmProtocol != null)
					{
						_dmProtocol.reqType = WebProtocol_DominionMode.EReqType.LandState;
						_dmProtocol.Request(AckSearchLandRank, AckSearchLandRank);
					}
				}
			}
		}
	}

	/// <summary>
	/// Friend rows are numbered by position from RankRange rather than by server rank, so the
	/// second page starts at 21.
	/// </summary>
	void AckSearchFriendRank(int iErrorCode)
	{
		if(iErrorCode == 0 && RankSearchPtc != null)
		{
			int rankNum = RankRange;
			for(int i=0; i<RankSearchPtc.RankList.Count; ++i)
			{
				SetRankItemInfo(RankSearchPtc.RankList[i], rankNum++);
			}
			
			GridRankList.repositionNow = true;
			PnDragRankList.ResetPosition();
			PnDragRankList.DisableSpring();
			RankSearchPtc.RankList.Clear();
			
			if(bNext == true)
			{
				PnDragRankList.SetDragAmount(0f, 0f, false);
			}
			else
			{
				PnDragRankList.SetDragAmount(0f, 1f, false);
			}
			
			LastDragPos = GridRankList.cellHeight * (ActiveItemCount+1) - PnDragRankList.panel.finalClipRegion.w;
			LastDragPos *= -1;
		}
		bGetList = false;
	}

	/// <summary>
	/// Builds land ranks from the account's land info after the land state request. Lands are
	/// filtered by destroyed date, sorted, given competition ranks and added as land rows.
	/// </summary>
	private void AckSearchLandRank(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			ClearGuildRank();
			
			DateTime LastDestoryedDate = Utility.Game.DEFAULT_DATE_TIME;
			Singleton<AccountInfo>.instance.GetLastDestoryedLandDate(out LastDestoryedDate);

			dominionRankInfoList.Clear();
			// With boss status 0, only lands whose destroyed date passes IsCheckDefaultTime are
			// kept. Otherwise a land that fails the check is still kept when its date equals the
			// last destroyed date.
			if(Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus == 0)
			{
				foreach(KeyValuePair<int, DominionLandInfo> _pair in Singleton<AccountInfo>.instance.dominionLandInfoList)
				{
					if(Utility.Game.IsCheckDefaultTime(ref _pair.Value.destoryedDate) == false)
						continue;

					DominionRankInfo _rankInfo = new DominionRankInfo();
					_rankInfo.dInfo = _pair.Value;
					_rankInfo.rankNum = 0;
					dominionRankInfoList.Add(_rankInfo);
				}
			}
			else
			{
				foreach(KeyValuePair<int, DominionLandInfo> _pair in Singleton<AccountInfo>.instance.dominionLandInfoList)
				{
					if(Utility.Game.IsCheckDefaultTime(ref _pair.Value.destoryedDate) == false
						&& LastDestoryedDate != _pair.Value.destoryedDate)
						continue;
					
					DominionRankInfo _rankInfo = new DominionRankInfo();
					_rankInfo.dInfo = _pair.Value;
					_rankInfo.rankNum = 0;
					dominionRankInfoList.Add(_rankInfo);
				}
			}

			if(dominionRankInfoList.Count > 0)
			{
				// Competition ranking over the sorted points: ties share a rank and the next
				// distinct point skips past them, so points 100, 100, 90, 80 get 1, 1, 3, 4. Ranks
				// are bytes, so the casts wrap after 255.
				dominionRankInfoList.Sort(GuildLankRankSortDelegate);
				byte _rankNum = 1;
				byte _skipTime = 0;

				dominionRankInfoList[0].rankNum = _rankNum;
				for(int i=1; i<dominionRankInfoList.Count; ++i)
				{
					if(dominionRankInfoList[i-1].dInfo.point == dominionRankInfoList[i].dInfo.point)
					{
						dominionRankInfoList[i].rankNum = _rankNum;
						_skipTime = (byte)(_skipTime + 1);
					}
					else
					{
						_rankNum = (byte)(_rankNum + 1);
						dominionRankInfoList[i].rankNum = (byte)(_rankNum + _skipTime);
						_skipTime = 0;
						_rankNum = dominionRankInfoList[i].rankNum;
					}
				}
				
				for(int i=0; i<dominionRankInfoList.Count; ++i)
				{
					SetLankRankInfo(dominionRankInfoList[i].dInfo.number, dominionRankInfoList[i].rankNum, dominionRankInfoList[i].dInfo.point);
				}
			}

			PnDragRankList.SetDragAmount(0f, 0f, false);
			GridRankList.repositionNow = true;
			PnDragRankList.ResetPosition();
			PnDragRankList.DisableSpring();
		}
	}

	List <DominionRankInfo> dominionRankInfoList = new List<DominionRankInfo>();
	/// <summary>
	/// Orders by point descending, then by land number ascending; equal point and number compare as
	/// 0.
	/// </summary>
	private int GuildLankRankSortDelegate(DominionRankInfo lhs, DominionRankInfo rhs)
	{
		if(lhs.dInfo.point > rhs.dInfo.point)
			return -1;
		
		if(lhs.dInfo.point < rhs.dInfo.point)
			return 1;

		if(lhs.dInfo.number > rhs.dInfo.number)
			return 1;
		
		if(lhs.dInfo.number < rhs.dInfo.number)
			return -1;

		return 0;
	}

	/// <summary>
	/// Guild mode asks for the medal ranking with 101-high rows and no land. Other modes show one
	/// row built from ModeInfoPtc's last point, rank and percentile, marked as the player's own.
	/// </summary>
	void ClickTabLastRank()
	{
		if(CurrentTabIndex == 3)
			return;

		bNext = true;
		ClearRankItemInfo();
		
		if(UIType == EModeUIType.GuildTowerDefence)
		{
			GridRankList.cellHeight = 101f;
			ClearGuildRank();
			ClearGuildMedalRank();
			RankSearchPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
			if(RankSearchPtc != null)
			{
				bGetList = true;
				RankRange = 1;
				RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerMedalRank;
				RankSearchPtc.rangeMin = RankRange;
				RankSearchPtc.rangeMax = RankRange + (SearchRange-1);
				RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
				RankSearchPtc.LandIndex = Utility.Game.DOMINION_MODE_LAND_NONE;
				RankSearchPtc.Request(AckSearchMedalRank, AckSearchMedalRank);
			}
		}
		else
		{

			if(ModeInfoPtc != null)
			{
				ClearGuildRank();
				
				GridRankList.cellHeight = 52f;
				UserRankInfo rInfo = new UserRankInfo();
				
				rInfo.Level = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
				rInfo.NickName = Singleton<AccountInfo>.instance.Account.NickName;
				rInfo.Point = ModeInfoPtc.battleInfo.LastPoint;
				rInfo.Rank = ModeInfoPtc.battleInfo.LastRank;
				rInfo.RankPer = ModeInfoPtc.battleInfo.LastRankPer;
				rInfo.GuildLandIndex = Singleton<AccountInfo>.instance.Guild.SelectedLastLandNumber;
				
				SetRankItemInfo(rInfo, rInfo.Rank, true);
			}
			
			PnDragRankList.ResetPosition();
			PnDragRankList.DisableSpring();
		}
	}
	
	/// <summary>
	/// Loads the next or previous page of the current rank tab; tab 0 has no paging. Guild total
	/// rank moves through the local member list only when the new start lies inside it. All other
	/// tabs shift RankRange by 20 and re-request with the tab's rank type, scope and ack.
	/// </summary>
	void RequestRankList(bool bInNext)
	{
		if(CurrentTabIndex == 0)
			return;

		ClearRankItemInfo();
		if(UIType == EModeUIType.GuildTowerDefence && CurrentTabIndex == 1)
		{
			bNext = bInNext;
			int tagetIndex = 0;
			if(bNext)
			{
				tagetIndex = SearchRange;
			}
			else
			{
				tagetIndex = -(SearchRange);
			}
			
			// With 25 members, going forward from RankRange 1 checks 1+20-1 = 20 < 25, so the page
			// moves to 21.
			if(RankRange+tagetIndex-1 < GuildMemberList.Count)
			{
				RankRange += tagetIndex;
				ClearGuildRank();
				SetGuildUserRank();
			}
			
			return;
		}

		bNext = bInNext;
		if(bNext)
		{
			RankRange += SearchRange;
		}
		else
		{
			RankRange -= SearchRange;
		}

		OnAckDelegate ReqDele = AckTotalSearchRank;
		WebProtocol_RankingSearch.ESearchScope _searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
		WebProtocol_RankingSearch.ERankSearchType _rankType = WebProtocol_RankingSearch.ERankSearchType.HeroBattle;

		if(UIType == EModeUIType.GuildTowerDefence)
		{
			switch(CurrentTabIndex)
			{
			case 2:
				ClearGuildRank();
				ReqDele = AckSearchMedalRank;
				_rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
				break;
			case 3:
				ClearGuildMedalRank();
				ReqDele = AckSearchMedalRank;
				_rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerMedalRank;
				break;
			}
		}
		else
		{
			_rankType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
			if(CurrentTabIndex == 2)
			{
				_searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
				ReqDele = AckSearchFriendRank;
			}
		}
		
		RankSearchPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch)) as WebProtocol_RankingSearch;
		if(RankSearchPtc != null)
		{
			bGetList = true;
			RankSearchPtc.rangeMin = RankRange;
			RankSearchPtc.rangeMax = RankRange + (SearchRange-1);
			RankSearchPtc.rankType = _rankType;
			RankSearchPtc.searchScope = _searchScope;
			RankSearchPtc.Request(ReqDele, ReqDele);
		}
	}

	/// <summary>
	/// Polls every 0.1 s while the object is active. Forward paging needs 20 or more rows and the
	/// clip region below LastDragPos. Backward paging needs RankRange past the first page and the
	/// clip region more than one row height above the top.
	/// </summary>
	IEnumerator UpdateDrag()
	{
		while(true)
		{
			if(gameObject.activeSelf == false)
				yield break;

			int DragActiveCount = ActiveItemCount;
			// Guild tabs 2 and 3 count their own pools instead of RankItemList.
			if(UIType == EModeUIType.GuildTowerDefence)
			{
				if(CurrentTabIndex == 2)
				{
					DragActiveCount = ActiveGuildItem;
				}
				else if(CurrentTabIndex == 3)
				{
					DragActiveCount = ActiveGuildMedalItem;
				}
			}
			
			if(bGetList == false)
			{
				if(LastDragPos < 0f && PnDragRankList.panel.finalClipRegion.y < LastDragPos && DragActiveCount > (SearchRange-1))
				{
					RequestRankList(true);
				}
				else if(RankRange > SearchRange)
				{
					if(PnDragRankList.panel.finalClipRegion.y > GridRankList.cellHeight * 1)
					{
						RequestRankList(false);
					}
				}
			}

			yield return new WaitForSeconds(0.1f);

		}
	}

	/// <summary>
	/// Adds Count inactive medal rows under the shared GridRankList and appends them to
	/// GuildMedalList.
	/// </summary>
	void PrecacheGuildMedalRank(int Count)
	{
		for(int i=0; i<Count; ++i)
		{
			GameObject wrapItem = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoMedalRank"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform itemTransform = wrapItem.transform;
			itemTransform.parent = GridRankList.transform;
			itemTransform.localPosition = Vector3.zero;
			itemTransform.localRotation = Quaternion.identity;
			itemTransform.localScale = Vector3.one;
			HeroModeRankItem_GuildMedal wrapItemScript = wrapItem.GetComponent<HeroModeRankItem_GuildMedal>();
			wrapItemScript.InitUI();
			GuildMedalList.Add(wrapItemScript);
			wrapItem.SetActive(false);
		}
	}

	/// <summary>
	/// Row callback set on the ranking protocol: fills the next medal row with six trophy counts,
	/// adding five rows first when the pool is full.
	/// </summary>
	void SetGuildMedalInfo(string InUID, string InName, string InIconName, int InRank, int trophy1, int trophy2, int trophy3,
	                             int trophy4, int trophy5, int trophy6)
	{
		if(ActiveGuildMedalItem > GuildMedalList.Count - 1)
		{
			PrecacheGuildMedalRank(5);
		}
		
		GuildMedalList[ActiveGuildMedalItem].gameObject.SetActive(true);
		GuildMedalList[ActiveGuildMedalItem].SetData(InUID, InName, InIconName, InRank, trophy1, trophy2, trophy3, trophy4, trophy5, trophy6);
		ActiveGuildMedalItem++;
	}
	
	void ClearGuildMedalRank()
	{
		for(int i=0; i<ActiveGuildMedalItem; ++i)
		{
			GuildMedalList[i].gameObject.SetActive(false);
		}
		
		ActiveGuildMedalItem = 0;
	}
	
	/// <summary>
	/// Rows were already added by the protocol's row callbacks, so this only lays out the list and
	/// scrolls to the top or bottom by bNext. It then recomputes LastDragPos from the medal count
	/// on tab 3 and from the guild count otherwise.
	/// </summary>
	void AckSearchMedalRank(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			PnDragRankList.ResetPosition();
			GridRankList.Reposition();

			PnDragRankList.DisableSpring();
			
			if(bNext == true)
			{
				PnDragRankList.SetDragAmount(0f, 0f, false);
			}
			else
			{
				PnDragRankList.SetDragAmount(0f, 1f, false);
			}

			if(CurrentTabIndex == 3)
			{
				LastDragPos = GridRankList.cellHeight * (ActiveGuildMedalItem+1) - PnDragRankList.panel.finalClipRegion.w;
			}
			else
			{
				LastDragPos = GridRankList.cellHeight * (ActiveGuildItem+1) - PnDragRankList.panel.finalClipRegion.w;
			}
			LastDragPos *= -1;
		}
		
		bGetList = false;
	}
	
	/// <summary>
	/// Adds Count inactive guild rows under GridRankList and appends them to GuildList, the pool
	/// used by both guild and land ranks.
	/// </summary>
	void PrecacheGuildRank(int Count)
	{
		for(int i=0; i<Count; ++i)
		{
			GameObject wrapItem = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGuildRank"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform itemTransform = wrapItem.transform;
			itemTransform.parent = GridRankList.transform;
			itemTransform.localPosition = Vector3.zero;
			itemTransform.localRotation = Quaternion.identity;
			itemTransform.localScale = Vector3.one;
			HeroModeRankItem_Guild wrapItemScript = wrapItem.GetComponent<HeroModeRankItem_Guild>();
			wrapItemScript.InitUI();
			GuildList.Add(wrapItemScript);
			wrapItem.SetActive(false);
		}
	}

	/// <summary>
	/// Row callback for guild ranks. Member counts and the auto-join flag are received, but only
	/// UID, name, icon, rank and point reach the row.
	/// </summary>
	void SetGuildRankInfo(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, 
	                       string InName, string InIconName, int InRank, Int64 InPoint)
	{
		if(ActiveGuildItem > GuildList.Count - 1)
		{
			PrecacheGuildRank(5);
		}
		
		GuildList[ActiveGuildItem].gameObject.SetActive(true);
		GuildList[ActiveGuildItem].SetData(InUID, InName, InIconName, InRank, InPoint);
		ActiveGuildItem++;
	}

	/// <summary>
	/// Land variant filling the same GuildList pool with land number, rank and defence point.
	/// </summary>
	void SetLankRankInfo(int InLandIndex, int InRank, Int64 InDefPoint)
	{
		if(ActiveGuildItem > GuildList.Count - 1)
		{
			PrecacheGuildRank(5);
		}
		
		GuildList[ActiveGuildItem].gameObject.SetActive(true);
		GuildList[ActiveGuildItem].SetData(InLandIndex, InRank, InDefPoint);
		ActiveGuildItem++;
	}

	/// <summary>
	/// Also resets the scroll and grid, so calling it before a fill starts the list at its top.
	/// </summary>
	void ClearGuildRank()
	{
		for(int i=0; i<ActiveGuildItem; ++i)
		{
			GuildList[i].gameObject.SetActive(false);
		}
		
		ActiveGuildItem = 0;

		PnDragRankList.ResetPosition();
		GridRankList.Reposition();
	}
	# endregion

	/// <summary>
	/// Closes the boss view popup if it is open, then hides this screen.
	/// </summary>
	public override void OnCloseUI()
	{
		if(Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.gameObject.activeSelf)
		{
			Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.CloseWindow(true);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Entry refill countdown for hero battle, one entry per 3600 seconds. The first target
	/// subtracts the seconds already passed, so 600 passed shows 50:00. At zero it raises the local
	/// count, then either shows MAX and ends or starts a new 3600-second wait. Only minutes and
	/// seconds are shown.
	/// </summary>
	IEnumerator TickUpdate()
	{
		StringBuilder TimerSb = new StringBuilder();
		float fFillTimeSeconds = 3600;
		DateTime NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds -
			Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated);

		while(true)
		{
			// Ends when the account data is gone or the screen is hidden.
			if(Singleton<AccountInfo>.instance.Account == null)
				yield break;

			if(gameObject.activeSelf == false)
				yield break;
			
			TimeSpan ts = NextCountingTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
			
			if(ts <= TimeSpan.Zero)
			{
				Singleton<AccountInfo>.instance.Account.HeroBattleCount++;
				TimerSb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.HeroBattleCount,
				                       Singleton<AccountInfo>.instance.Account.HeroBattleMax);
				LbCount.text = TimerSb.ToString();
				TimerSb.Length = 0;
				
				if(Singleton<AccountInfo>.instance.Account.HeroBattleCount >= Singleton<AccountInfo>.instance.Account.HeroBattleMax)
				{
					LbCountTime.text = "MAX";
					yield break;
				}
				
				NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds);
			}
			
			TimerSb.AppendFormat("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			LbCountTime.text = TimerSb.ToString();
			TimerSb.Length = 0;
			
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Cleared by SetModeUI; Update sends one enter request after each SetModeUI call.
	/// </summary>
	bool bReqEnterData = false;
	/// <summary>
	/// Waits until the lobby reports its data loaded, then sends the enter request for the mode
	/// once. Guild mode enters the selected land through the dominion protocol. The others use the
	/// hero battle enter protocol; if it is missing or already requesting, AckEnterHeroMode(0)
	/// draws the stats at once.
	/// </summary>
	void Update()
	{
		// packet request
		if(bReqEnterData == false)
		{
			//다른 UI들로 부터 데이터를 모두 받아 진입을 시작해도 되는지 확인한다.
			if(MainLobbyController.GetDataState == MainLobbyController.EGetDataState.SuccessGetData ||
			   MainLobbyController.GetDataState == MainLobbyController.EGetDataState.Complete)
			{
				bReqEnterData = true;
				if(UIType == EModeUIType.GuildTowerDefence)
				{
					WebProtocol_DominionMode _dmProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DominionMode)) as WebProtocol_DominionMode;
					if(_dmProtocol != null)
					{
						_dmProtocol.LandIndex = CurGuildLandIndex;
						_dmProtocol.reqType = WebProtocol_DominionMode.EReqType.LandEnter;
						_dmProtocol.Request(AckEnterHeroMode, AckEnterHeroMode);
					}
				}
				else
				{
					ModeInfoPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter)) as WebProtocol_HeroBattleEnter;
					if(ModeInfoPtc != null && ModeInfoPtc.bIsRequesting == false && ModeInfoPtc.bIsRequesting == false)
					{
						ModeInfoPtc.UIType = UIType;
						if(ModeInfoPtc.UIType == EModeUIType.TowerDefence)	//보스전의 경우 기존 타워에 쿨타임에 대한 정보가 넘어가도록 한다.
						{
							ModeInfoPtc.bTowerDefenceEnterCheck = true;
						}
						ModeInfoPtc.Request(AckEnterHeroMode, AckEnterHeroMode);
					}
					else
					{
						AckEnterHeroMode(0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Pays gems to reset the tower entry cooldown. It checks the daily cap, a living boss (HP
	/// above 0 and status 0), a non-zero gem cost and enough gems, then asks for confirmation. A
	/// cost of 0 returns without a message.
	/// </summary>
	public void OnClickEnterCoolTimeIgnore()
	{
		if(int.Parse(Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day) >= Utility.Game.BOSS_DEF_JOIN_COUNT_MAX)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerDefenceStartError"));
			return;
		}

		if(Singleton<AccountInfo>.instance.Account.TowerDefense_BossHP <= 0 || Singleton<AccountInfo>.instance.Account.TowerDefense_BossStatus != 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerDefenceBossDeadtError"));
			return;
		}
		
		int gemCount = Utility.Game.GetGemCountOfBossDefLastTime();

		if(gemCount == 0)
			return;

		if(int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < gemCount)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowJewel2"));
			return;
		}


		// The shared Utility builder is emptied before and after, so neither old text nor this
		// message carries over to another user.
		Utility.Game.stringBuilder.Length = 0;
		
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("TowerModeEnterCoolTimeIgnoreMessage"), gemCount);
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), PopupMessageBoxEnterCoolTimeIgnore);
		
		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// On confirm, sends CoolTimeInit on the tower start protocol.
	/// </summary>
	void PopupMessageBoxEnterCoolTimeIgnore(bool bResult)
	{
		if(bResult)
		{
			WebProtocol_TowerDefenceStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceStart)) as WebProtocol_TowerDefenceStart;
			if(ptc != null)
			{
				ptc.reqType = WebProtocol_TowerDefenceStart.EReqType.CoolTimeInit;
				ptc.Request(AckTowerDefenceEnterCoolTimeInit, AckTowerDefenceEnterCoolTimeInit);
			}
		}
	}

	/// <summary>
	/// Re-enables start after a successful reset; a failure leaves the button as it was.
	/// </summary>
	void AckTowerDefenceEnterCoolTimeInit(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			BtOnStart.isEnabled = true;
			BtOnStart.SetState(UIButtonColor.State.Normal, true);
		}
	}
}
