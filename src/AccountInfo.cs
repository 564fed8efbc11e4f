/*
 * Keeps the signed-in player's state for the session in a singleton that survives scene loads.
 * This includes the Account record, the guild, and dictionaries of heroes, equipment, badges,
 * costumes, friends and mentees keyed by UID, whose lookups return null for a missing or null key.
 * Decks are six DeckInfo objects; their party-synergy flags are cached in m_Synergy, and every
 * deck edit invalidates that cache. A server clock, estimated from the last sync plus elapsed real
 * time, drives cooldowns, refresh intervals and the weekly dominion and guild-VS schedules. Those
 * schedules are rebuilt as dates in the current server week.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

// 내 계정 : 프로토콜이 받은 값을 쌓아 두고 화면에 알려 준다
public class AccountInfo : Singleton<AccountInfo>
{
	public override void Init()
	{
		// Keeps the object, and so all cached account data, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	public enum EAuthType
	{
		Guest,
		Kakao,
		Facebook,
		Band
	}

	public enum EEventDungeonState
	{
		Event_None,
		Event_On,
		Event_Off,
		Event_Pause
	}

	/// <summary>
	/// DECK_COUNT bounds every deck index; GetDeckInfo clamps out-of-range values into 0..5 instead
	/// of failing.
	/// </summary>
	const int DECK_COUNT = 6;
	const int ARENA_DECK = 4;
	/// <summary>
	/// NewBuffs fills each of the seven slots at construction, with slot set to its index.
	/// </summary>
	const int GLOBAL_BUFF_SLOT = 7;

	/// <summary>
	/// Static, so these survive ForceDelete and ResetAccount.
	/// </summary>
	public static EAuthType AuthType = EAuthType.Guest;
	public static string UniqueIdentifier = string.Empty;
	public static bool bRequestNewbieReward;

	public Account Account = new Account();
	public GuildInfo Guild = new GuildInfo();
	public Dictionary<string, HeroInfo> heroes = new Dictionary<string, HeroInfo>();
	public Dictionary<string, EquipmentInfo> equipments = new Dictionary<string, EquipmentInfo>();
	public Dictionary<string, BadgeInfo> badgeList = new Dictionary<string, BadgeInfo>();
	public Dictionary<string, CostumeInfo> costumes = new Dictionary<string, CostumeInfo>();
	public Dictionary<int, bool> heroBooks = new Dictionary<int, bool>();
	public Dictionary<string, FriendInfo> friends = new Dictionary<string, FriendInfo>();
	public Dictionary<string, MenteeInfo> mentees = new Dictionary<string, MenteeInfo>();
	public Dictionary<string, MenteeInfo> applicants = new Dictionary<string, MenteeInfo>();
	public List<FriendBattleInfo> battleFriends = new List<FriendBattleInfo>();
	public List<string> BattleAddMyHeros = new List<string>();
	public Dictionary<int, DominionLandInfo> dominionLandInfoList = new Dictionary<int, DominionLandInfo>();
	public Dictionary<int, string> FreeShopCool = new Dictionary<int, string>();
	public GlobalBuff[] gBuffArray = NewBuffs();
	public ResEventBuff eventBuff;
	public EEventDungeonState eventState = EEventDungeonState.Event_None;
	public DateTime EventDungeonStartDate = DateTime.MinValue;
	public DateTime EventDungeonEndDate = DateTime.MinValue;
	public int currentDeckIndex;
	public string antiqueSelHeroUID = string.Empty;
	public int ImmortalMasterCount;
	public int ImmortalMasterMaxCount;
	public int MaxRecGuildListSec = 10;
	public DateTime NewbieRewardNextTime = DateTime.MinValue;
	public DateTime startedLocalTime = DateTime.Now;

	public DateTime dominionModeJoinStartDate = DateTime.MinValue;
	public DateTime dominionModeJoinEndDate = DateTime.MinValue;
	public DateTime dominionModePlayStartDate = DateTime.MinValue;
	public DateTime dominionModePlayEndDate = DateTime.MinValue;
	public DateTime guildVSJoinStartDate = DateTime.MinValue;
	public DateTime guildVSJoinEndDate = DateTime.MinValue;
	public DateTime guildVSMatchWaitingStartDate = DateTime.MinValue;
	public DateTime guildVSMatchWaitingEndDate = DateTime.MinValue;
	public DateTime guildVSPlayStartDate = DateTime.MinValue;
	public DateTime guildVSPlayEndDate = DateTime.MinValue;
	public DateTime guildVSKeepStartDate = DateTime.MinValue;
	public DateTime guildVSKeepEndDate = DateTime.MinValue;
	public DateTime guildVSInitAccountStartDate = DateTime.MinValue;
	public DateTime guildVSInitAccountEndDate = DateTime.MinValue;

	public DateTime RefreshMessageTime = DateTime.MinValue;
	public DateTime RefreshGuildInfoTime = DateTime.MinValue;
	public DateTime RefreshRecGuildListTime = DateTime.MinValue;
	public DateTime RefreshWeeklyDungeonTime = DateTime.MinValue;
	public DateTime RefreshMenteeTime = DateTime.MinValue;
	public DateTime RefreshApplicantTime = DateTime.MinValue;
	public DateTime RefreshFriendTime = DateTime.MinValue;
	public DateTime RefreshDominionModeLandStateCheckTime = DateTime.MinValue;
	public DateTime RefreshEventDungeonCheckTime = DateTime.MinValue;
	public DateTime RefreshGuildVSFortressCheckTime = DateTime.MinValue;
	public DateTime RefreshGuildVSInfoCheckTime = DateTime.MinValue;
	public DateTime RefreshWorldBossCheckTime = DateTime.MinValue;

	DeckInfo[] m_Decks = NewDecks();
	/// <summary>
	/// Synergy flags per deck. A null array, or a null entry for one deck, means stale;
	/// GetHeroPartySynergy rebuilds it lazily.
	/// </summary>
	bool[][] m_Synergy;
	/// <summary>
	/// Last received server time and the realtimeSinceStartup at which it arrived; serverTime adds
	/// the real time elapsed since then.
	/// </summary>
	DateTime m_ServerTime = DateTime.Now;
	float m_ServerTimeSyncedAt;
	/// <summary>
	/// Raw guild-VS times and weekdays as set by SetVSDate: entry 2k is a phase start and 2k+1 its
	/// end, for join, match, play and keep (k = 0..3).
	/// </summary>
	string[] m_VSDates = new string[16];
	DayOfWeek[] m_VSDays = new DayOfWeek[8];

	public static void ForceDelete()
	{
		// Destroys the object and clears the static reference; the static fields of this class are
		// left as they are.
		if (s_Instance != null)
		{
			Destroy(s_Instance.gameObject);
			s_Instance = null;
		}
	}

	static GlobalBuff[] NewBuffs()
	{
		GlobalBuff[] buffs = new GlobalBuff[GLOBAL_BUFF_SLOT];
		for (int i = 0; i < buffs.Length; ++i)
			buffs[i] = new GlobalBuff { slot = i };
		return buffs;
	}

	// 0 ~ 3 : 파티, 4 : 투기장(7명), 5 : 레이드
	static DeckInfo[] NewDecks()
	{
		DeckInfo[] decks = new DeckInfo[DECK_COUNT];
		for (int i = 0; i < DECK_COUNT; ++i)
			decks[i] = new DeckInfo(i == ARENA_DECK ? 7 : 4);
		return decks;
	}

	// 서버 시간은 받은 뒤로 흐른 시간만큼 간다
	public DateTime serverTime { get { return m_ServerTime.AddSeconds(Time.realtimeSinceStartup - m_ServerTimeSyncedAt); } }

	public void SetServerTime(string time)
	{
		DateTime parsed;
		// A string that does not parse leaves the previous sync unchanged.
		if (!DateTime.TryParse(time, out parsed))
			return;
		m_ServerTime = parsed;
		m_ServerTimeSyncedAt = Time.realtimeSinceStartup;
	}

	public void ResetAccount()
	{
		// Only Account and the free-shop cooldowns are reset; heroes, items, decks and friends are
		// kept.
		Account = new Account();
		FreeShopCool.Clear();
	}

	// 레벨이 올랐으면 그 레벨의 열쇠 최대치로 맞춘다
	public void CheckAccountLevelUP_SyncKey(JSONNode ack)
	{
		// Server values for key and key max are applied first, so a level-up below fills in only
		// the maxima the server left empty.
		if (!string.IsNullOrEmpty(ack["user_key"].Value))
			Account.Key = ack["user_key"].Value;
		if (!string.IsNullOrEmpty(ack["user_key_max"].Value))
			Account.Key_Max = ack["user_key_max"].Value;

		int level, prevLevel;
		// Continues only when both levels parse and Level exceeds PrevLevel; for example, "5" over
		// "4" loads the table entry for level 5.
		if (!int.TryParse(Account.Level, out level) || !int.TryParse(Account.PrevLevel, out prevLevel) || level <= prevLevel)
			return;

		ResAccountInfo info = ResouceManager.instance.GetAccountLevelInfo(level);
		if (info == null)
			return;
		if (string.IsNullOrEmpty(ack["user_key_max"].Value))
			Account.Key_Max = info.KeyMax.ToString();
		if (string.IsNullOrEmpty(ack["user_heart_max"].Value))
			Account.Heart_Max = info.HeartMax.ToString();
		// Inventory base sizes are always taken from the level table on level-up, whatever the
		// server sent.
		Account.MaxHeroInvenCount = info.MaxHeroInvenCount;
		Account.MaxItemInvenCount = info.MaxItemInvenCount;
	}

	// 영웅
	public int HeroCount { get { return heroes.Count; } }
	public int GetHeroNum() { return heroes.Count; }
	/// <summary>
	/// Keyed by UID, so adding the same hero again replaces the old entry.
	/// </summary>
	public void AddHero(HeroInfo hero) { heroes[hero.UID] = hero; }
	public void DeleteAllHero() { heroes.Clear(); }

	public bool DeleteHero(string uid)
	{
		// Deck slots are cleared first so no deck keeps pointing at the removed hero; this happens
		// even when the UID is not in heroes.
		RemoveHeroInDeck(uid);
		return heroes.Remove(uid);
	}

	public HeroInfo GetHero(string uid)
	{
		HeroInfo hero;
		return (uid != null && heroes.TryGetValue(uid, out hero)) ? hero : null;
	}

	/// <summary>
	/// The deck index is clamped by GetDeckInfo, and the stored slot UID is then looked up in
	/// heroes.
	/// </summary>
	public HeroInfo GetHero(int deck, int slot) { return GetHero(GetDeckInfo(deck).GetSlot(slot)); }
	public HeroInfo GetHero(Enum deck, int slot) { return GetHero(Convert.ToInt32(deck), slot); }
	public HeroInfo GetHeroInfoFromCurrentDeckSlot(int slot) { return GetHero(currentDeckIndex, slot); }

	public HeroInfo GetHeroInfoByEquipment(string uid)
	{
		// Linear scan that returns the first hero holding the UID as weapon, armor or accessory; a
		// null or empty uid matches nothing.
		foreach (HeroInfo hero in heroes.Values)
			if (!string.IsNullOrEmpty(uid) && (hero.WeaponID == uid || hero.ArmorID == uid || hero.AccessoryID == uid))
				return hero;
		return null;
	}

	public HeroInfo GetHeroInfoByBadge(string uid)
	{
		foreach (HeroInfo hero in heroes.Values)
			if (!string.IsNullOrEmpty(uid) && (hero.ChampionBadgeID == uid || hero.CureBadgeID == uid || hero.GuardianBadgeID == uid
				|| hero.MagicalpowersBadgeID == uid || hero.HeavenBadgeID == uid || hero.HellBadgeID == uid))
				return hero;
		return null;
	}

	public void SetHeroSkillPassed(string heroUID, float skill1, float skill2)
	{
		HeroInfo hero = GetHero(heroUID);
		if (hero == null)
			return;
		hero.ImmortalSkillIndex1 = skill1;
		hero.ImmortalSkillIndex2 = skill2;
	}

	/// <summary>
	/// An out-of-range index yields an empty string instead of throwing.
	/// </summary>
	public string GetAddBattleMyHeros(int index) { return (index >= 0 && index < BattleAddMyHeros.Count) ? BattleAddMyHeros[index] : string.Empty; }

	// 도감
	public void AddHeroBookItem(int resIndex, bool bMaster = false)
	{
		bool master;
		// The master flag is sticky: once true it stays true, so adding again with bMaster false
		// after true keeps true.
		heroBooks[resIndex] = (heroBooks.TryGetValue(resIndex, out master) && master) || bMaster;
	}

	public bool IsMasterHero(int resIndex)
	{
		bool master;
		return heroBooks.TryGetValue(resIndex, out master) && master;
	}

	// 장비와 뱃지
	public int EquipmentCount_InInventory { get { return equipments.Count; } }
	public int BadgeCount_InInventory { get { return badgeList.Count; } }
	public void AddEquipment(EquipmentInfo equip) { equipments[equip.UID] = equip; }
	public void DeleteEquipment(string uid) { equipments.Remove(uid); }
	public void DeleteAllEquipment() { equipments.Clear(); }
	public void AddBadge(BadgeInfo badge) { badgeList[badge.UID] = badge; }
	public void DeleteBadge(string uid) { badgeList.Remove(uid); }
	public void DeleteAllBadge() { badgeList.Clear(); }

	public EquipmentInfo GetEquipment(string uid)
	{
		EquipmentInfo equip;
		return (uid != null && equipments.TryGetValue(uid, out equip)) ? equip : null;
	}

	public BadgeInfo GetBadge(string uid)
	{
		BadgeInfo badge;
		return (uid != null && badgeList.TryGetValue(uid, out badge)) ? badge : null;
	}

	public Itemable GetItemByUID(string uid)
	{
		Itemable item = GetEquipment(uid);
		// Equipment is checked before badges, so a UID present in both resolves to the equipment.
		return item != null ? item : GetBadge(uid);
	}

	public void AddCostume(CostumeInfo costume) { costumes[costume.UID] = costume; }
	public void ClearAllCostume() { costumes.Clear(); }

	// 덱
	public void ResetDeckInfo()
	{
		// Creates new deck objects, so any DeckInfo a caller still holds no longer reflects the
		// account; ClearAllDeck empties the existing objects instead.
		m_Decks = NewDecks();
		m_Synergy = null;
	}

	public void ClearAllDeck()
	{
		foreach (DeckInfo deck in m_Decks)
			deck.Clear();
		m_Synergy = null;
	}

	public DeckInfo GetDeckInfo(int deck) { return m_Decks[Mathf.Clamp(deck, 0, DECK_COUNT - 1)]; }
	public DeckInfo GetDeckInfo(Enum deck) { return GetDeckInfo(Convert.ToInt32(deck)); }
	public DeckInfo GetCurrentDeckInfo() { return GetDeckInfo(currentDeckIndex); }

	public void SetDeckInfo(int deck, int slot, string heroUID)
	{
		// An out-of-range deck is ignored here, unlike GetDeckInfo, which clamps.
		if (deck < 0 || deck >= DECK_COUNT)
			return;
		RemoveHeroInDeck(deck, heroUID);	// 같은 덱의 예전 자리는 비운다
		GetDeckInfo(deck).SetSlot(slot, heroUID);
		m_Synergy = null;
	}

	// 같은 덱에 이미 있던 영웅이면 자리를 바꾼다
	public void ReplaceDeckInfo(int deck, int slot, string heroUID)
	{
		DeckInfo info = GetDeckInfo(deck);
		int prev = info.FindSlot(heroUID);
		// If the hero already sits elsewhere in this deck, it swaps with the target slot's
		// occupant. For example, with A in slot 0 and B in slot 2, placing A at 2 leaves B at 0
		// and A at 2.
		if (prev >= 0)
			info.SetSlot(prev, info.GetSlot(slot));
		info.SetSlot(slot, heroUID);
		m_Synergy = null;
	}

	public int GetSlotInDeck(int deck, string heroUID) { return GetDeckInfo(deck).FindSlot(heroUID); }
	/// <summary>
	/// Both return the slot index, or -1 when the hero is not in that deck.
	/// </summary>
	public int IsExistHeroInDeck(int deck, string heroUID) { return GetSlotInDeck(deck, heroUID); }
	public int IsExistHeroInDeckEx(int deck, string heroUID) { return GetSlotInDeck(deck, heroUID); }

	// 영웅이 들어 있는 첫 덱
	public int IsExistHeroInDeck(string heroUID)
	{
		// Decks are scanned in index order, so the lowest deck containing the hero is returned.
		for (int i = 0; i < DECK_COUNT; ++i)
			if (m_Decks[i].FindSlot(heroUID) >= 0)
				return i;
		return -1;
	}

	public void RemoveHeroInDeck(int deck, string heroUID)
	{
		int slot = GetSlotInDeck(deck, heroUID);
		if (slot >= 0)
			GetDeckInfo(deck).SetSlot(slot, string.Empty);
		// The cache is invalidated even when nothing was removed.
		m_Synergy = null;
	}

	public void RemoveHeroInDeck(string heroUID)
	{
		for (int i = 0; i < DECK_COUNT; ++i)
			RemoveHeroInDeck(i, heroUID);
	}

	// 같은 진영의 영웅이 덱에 둘 이상이면 그 영웅들에게 파티 시너지
	public void UpdatePartySynergy(int deck)
	{
		if (m_Synergy == null)
			m_Synergy = new bool[DECK_COUNT][];
		DeckInfo info = GetDeckInfo(deck);
		// Sized to this deck's length, so the arena deck gets seven flags.
		bool[] synergy = new bool[info.Length];
		for (int i = 0; i < info.Length; ++i)
		{
			ResCreature a = GetHero(deck, i) != null ? ResouceManager.instance.GetRes(GetHero(deck, i).ResID) : null;
			// A hero with no camp, or an empty slot, never gets synergy.
			if (a == null || a.CampType == ResCreature.eCampType.Camp_None)
				continue;
			// The inner loop stops at the first other slot sharing the camp. For example, camps A,
			// B, A and none give true, false, true, false.
			for (int j = 0; j < info.Length && !synergy[i]; ++j)
			{
				ResCreature b = (i != j && GetHero(deck, j) != null) ? ResouceManager.instance.GetRes(GetHero(deck, j).ResID) : null;
				synergy[i] = b != null && b.CampType == a.CampType;
			}
		}
		// Stored under the clamped index, which matches the deck GetDeckInfo returned.
		m_Synergy[Mathf.Clamp(deck, 0, DECK_COUNT - 1)] = synergy;
	}

	public bool GetHeroPartySynergy(int deck, int slot)
	{
		deck = Mathf.Clamp(deck, 0, DECK_COUNT - 1);
		// A missing array or a missing entry rebuilds only this deck.
		if (m_Synergy == null || m_Synergy[deck] == null)
			UpdatePartySynergy(deck);
		// An out-of-range slot reports no synergy.
		return slot >= 0 && slot < m_Synergy[deck].Length && m_Synergy[deck][slot];
	}

	// 친구
	public void AddFriend(string uid, FriendInfo friend) { friends[uid] = friend; }
	public void RemoveFriend(string uid) { friends.Remove(uid); }

	public FriendInfo FindFriend(string uid)
	{
		FriendInfo friend;
		return (uid != null && friends.TryGetValue(uid, out friend)) ? friend : null;
	}

	public FriendBattleInfo GetTakeFriend(int index) { return (index >= 0 && index < battleFriends.Count) ? battleFriends[index] : null; }
	public void ClearTakeFriend() { battleFriends.Clear(); }

	/// <summary>
	/// The mentee type selects the dictionary: Mentee goes to mentees, and any other type goes to
	/// applicants.
	/// </summary>
	Dictionary<string, MenteeInfo> Mentees(MenteeInfo.MenteeType type) { return type == MenteeInfo.MenteeType.Mentee ? mentees : applicants; }
	public void AddMentee(MenteeInfo mentee) { Mentees(mentee.Type)[mentee.UID] = mentee; }
	public void RemoveMentee(MenteeInfo.MenteeType type, string uid) { Mentees(type).Remove(uid); }
	public void ClearMentees(MenteeInfo.MenteeType type) { Mentees(type).Clear(); }

	public MenteeInfo FindMentee(MenteeInfo.MenteeType type, string uid)
	{
		MenteeInfo mentee;
		return (uid != null && Mentees(type).TryGetValue(uid, out mentee)) ? mentee : null;
	}

	// 버프와 상점
	public bool CheckGlobalBuffCool(int slot = 0)
	{
		if (slot < 0 || slot >= gBuffArray.Length || gBuffArray[slot] == null)
			return false;
		GlobalBuff buff = gBuffArray[slot];
		// consumeType 1 counts uses and is active while count is above 0. Other non-zero types are
		// timed and active while expire parses and is later than serverTime. Type 0 is never
		// active.
		if (buff.consumeType == 1)
			return buff.count > 0;
		DateTime expire;
		return buff.consumeType != 0 && DateTime.TryParse(buff.expire, out expire) && expire > serverTime;
	}

	public bool CheckUseEventBuff() { return eventBuff != null; }
	public bool CheckNewbieRewardCool() { return NewbieRewardNextTime > serverTime; }

	public bool CheckCanUseFreeShop(ResShop shop)
	{
		string cool;
		DateTime time;
		// A missing shop, no stored cooldown, or an unparsable time all mean the shop is usable;
		// otherwise it becomes usable once the stored time is reached.
		if (shop == null || !FreeShopCool.TryGetValue(shop.Index, out cool) || !DateTime.TryParse(cool, out time))
			return true;
		return time <= serverTime;
	}

	// 갱신 주기
	static bool Passed(DateTime from, DateTime now, double seconds) { return now.Subtract(from).TotalSeconds >= seconds; }
	/// <summary>
	/// These checks only read their timestamp and leave updating it to the caller, except
	/// IsRefreshTimeGameFriends, which stamps RefreshFriendTime itself when it returns true. The
	/// first group uses the device clock, and the later ones use serverTime.
	/// </summary>
	public bool IsRefreshTimeMessageBox() { return Passed(RefreshMessageTime, DateTime.Now, 300); }
	public bool IsRefreshTimeGameFriends() { bool b = Passed(RefreshFriendTime, DateTime.Now, 600); if (b) RefreshFriendTime = DateTime.Now; return b; }
	public bool IsRefreshTimeGuildFriends() { return Passed(RefreshGuildInfoTime, DateTime.Now, 600); }
	public bool IsRefreshTimeRecGuildList() { return Passed(RefreshRecGuildListTime, DateTime.Now, MaxRecGuildListSec); }
	public bool IsRefreshTimeWeekyDungeon() { return Passed(RefreshWeeklyDungeonTime, DateTime.Now, 300); }
	/// <summary>
	/// Reads RefreshTime from the arena-enter protocol that WebClientController returns for that
	/// type.
	/// </summary>
	public bool IsRefreshTimeGetDataChampLeague() { return Passed(((WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter))).RefreshTime, serverTime, 60); }
	public bool IsRefreshTimeWorldBossCheck() { return Passed(RefreshWorldBossCheckTime, serverTime, 60); }
	public bool IsRefreshTimeDominoinModeLandState() { return Passed(RefreshDominionModeLandStateCheckTime, serverTime, 60); }
	public bool IsRefreshTimeGuildVSFortress() { return Passed(RefreshGuildVSFortressCheckTime, serverTime, 30); }
	public bool IsRefreshTimeGuildVSInfo() { return Passed(RefreshGuildVSInfoCheckTime, serverTime, 60); }

	// 지배자 모드
	DateTime InThisWeek(string time, DayOfWeek day)
	{
		DateTime now = serverTime;
		DateTime t;
		// A time that does not parse takes the time of day of DEFAULT_DATE_TIME.
		if (!DateTime.TryParse(time, out t))
			t = Utility.Game.DEFAULT_DATE_TIME;
		// Weeks run Sunday to Saturday, following DayOfWeek numbering. For example, with now on
		// Wednesday and day Monday, this gives the Monday two days earlier at the parsed time.
		return now.Date.AddDays((int)day - (int)now.DayOfWeek).Add(t.TimeOfDay);
	}

	public void SetDominonModeDate(string joinStart, string joinEnd, DayOfWeek joinDay, string playStart, string playEnd, DayOfWeek playDay)
	{
		dominionModeJoinStartDate = InThisWeek(joinStart, joinDay);
		dominionModeJoinEndDate = InThisWeek(joinEnd, joinDay);
		dominionModePlayStartDate = InThisWeek(playStart, playDay);
		dominionModePlayEndDate = InThisWeek(playEnd, playDay);
	}

	static bool Within(DateTime now, DateTime start, DateTime end) { return start <= now && now <= end; }
	/// <summary>
	/// Compares only the weekday of the play start, not the time.
	/// </summary>
	public bool IsDominionModeDay() { return serverTime.DayOfWeek == dominionModePlayStartDate.DayOfWeek; }
	/// <summary>
	/// Both this and IsJoinGuildDominionMode test the join window, bounds included.
	/// </summary>
	public bool IsAccountTimeDominionMode() { return Within(serverTime, dominionModeJoinStartDate, dominionModeJoinEndDate); }
	public bool IsJoinGuildDominionMode() { return Within(serverTime, dominionModeJoinStartDate, dominionModeJoinEndDate); }
	/// <summary>
	/// Needs a guild, a selected land and the play window all at once.
	/// </summary>
	public bool IsCanPlayGuildDominionMode() { return Account.HasGuild() && Guild.SelectedCurLandNumber != Utility.Game.DOMINION_MODE_LAND_NONE && Within(serverTime, dominionModePlayStartDate, dominionModePlayEndDate); }

	public float GetWorldBossHPRate()
	{
		// Returns a percentage, or 0 when max HP is not positive; for example, 250 of 1000 gives
		// 25.
		if (Account.TowerDefense_BossMaxHP <= 0)
			return 0;
		return (float)(Account.TowerDefense_BossHP / Account.TowerDefense_BossMaxHP * 100.0);
	}

	public bool IsDestoryLand(int land)
	{
		DominionLandInfo info;
		// A land counts as destroyed once its destroyed date is later than DEFAULT_DATE_TIME.
		return dominionLandInfoList.TryGetValue(land, out info) && info.destoryedDate > Utility.Game.DEFAULT_DATE_TIME;
	}

	public string GetMasterGuildNameOfLand(int land)
	{
		DominionLandInfo info;
		return dominionLandInfoList.TryGetValue(land, out info) ? info.guildName : string.Empty;
	}

	public void GetLastDestoryedLandDate(out DateTime last)
	{
		// Stays at DEFAULT_DATE_TIME when no land has a later date.
		last = Utility.Game.DEFAULT_DATE_TIME;
		foreach (DominionLandInfo info in dominionLandInfoList.Values)
			if (info.destoryedDate > last)
				last = info.destoryedDate;
	}

	// 마지막에 함께 무너진 땅들
	public void GetDestoryedLandNumberList(out List<int> lands)
	{
		DateTime last;
		GetLastDestoryedLandDate(out last);
		lands = new List<int>();
		// Lists only lands whose date equals the latest one, sorted ascending; the list is empty
		// when no land was destroyed.
		foreach (DominionLandInfo info in dominionLandInfoList.Values)
			if (info.destoryedDate > Utility.Game.DEFAULT_DATE_TIME && info.destoryedDate == last)
				lands.Add(info.number);
		lands.Sort();
	}

	// 세력전 : 받은 시각/요일을 두고, 이번 주 날짜로 다시 맞춘다
	void SetVSDate(int index, string start, string end, DayOfWeek startDay, DayOfWeek endDay)
	{
		// Each phase takes two consecutive entries. Every setter recomputes all phases, and phases
		// not set yet get the default time of day.
		m_VSDates[index * 2] = start;
		m_VSDates[index * 2 + 1] = end;
		m_VSDays[index * 2] = startDay;
		m_VSDays[index * 2 + 1] = endDay;
		RefreshGuildVSDate();
	}

	public void SetGuildVSJoinDate(string start, string end, DayOfWeek startDay, DayOfWeek endDay) { SetVSDate(0, start, end, startDay, endDay); }
	public void SetGuildVSMatchDate(string start, string end, DayOfWeek startDay, DayOfWeek endDay) { SetVSDate(1, start, end, startDay, endDay); }
	public void SetGuildVSPlayDate(string start, string end, DayOfWeek startDay, DayOfWeek endDay) { SetVSDate(2, start, end, startDay, endDay); }
	public void SetGuildVSKeepDate(string start, string end, DayOfWeek startDay, DayOfWeek endDay) { SetVSDate(3, start, end, startDay, endDay); }

	public void RefreshGuildVSDate()
	{
		// All dates are pinned to the server week that is current when this runs.
		guildVSJoinStartDate = InThisWeek(m_VSDates[0], m_VSDays[0]);
		guildVSJoinEndDate = InThisWeek(m_VSDates[1], m_VSDays[1]);
		guildVSMatchWaitingStartDate = InThisWeek(m_VSDates[2], m_VSDays[2]);
		guildVSMatchWaitingEndDate = InThisWeek(m_VSDates[3], m_VSDays[3]);
		guildVSPlayStartDate = InThisWeek(m_VSDates[4], m_VSDays[4]);
		guildVSPlayEndDate = InThisWeek(m_VSDates[5], m_VSDays[5]);
		guildVSKeepStartDate = InThisWeek(m_VSDates[6], m_VSDays[6]);
		guildVSKeepEndDate = InThisWeek(m_VSDates[7], m_VSDays[7]);
		// 세력전이 끝나고 다음 신청까지 계정을 정리하는 시간
		guildVSInitAccountStartDate = guildVSKeepEndDate;
		// If join starts earlier in the week than keep ends, the window ends at next week's join
		// start. For example, join on Monday and keep ending Friday give a window from Friday to
		// the following Monday.
		guildVSInitAccountEndDate = guildVSJoinStartDate < guildVSKeepEndDate ? guildVSJoinStartDate.AddDays(7) : guildVSJoinStartDate;
	}

	/// <summary>
	/// Every window includes both endpoints.
	/// </summary>
	public bool IsGuildVSMatchWaiting() { return Within(serverTime, guildVSMatchWaitingStartDate, guildVSMatchWaitingEndDate); }
	public bool IsGuildVSPlayTime() { return Within(serverTime, guildVSPlayStartDate, guildVSPlayEndDate); }
	public bool IsGuildVSStayTime() { return Within(serverTime, guildVSKeepStartDate, guildVSKeepEndDate); }
	public bool IsGuildVSInitAccuntTime() { return Within(serverTime, guildVSInitAccountStartDate, guildVSInitAccountEndDate); }

	// 이벤트 던전
	public bool IsEventDungeonPlayTime() { return eventState == EEventDungeonState.Event_On && Within(serverTime, EventDungeonStartDate, EventDungeonEndDate); }
}
