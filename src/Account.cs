/*
 * Holds one player's account values as received from the server, mostly as strings that callers
 * parse. Besides plain fields, it adds base and extra inventory counts into totals, tests guild
 * membership, records friend-invite times, and classifies the world boss from its dates, HP and
 * the server clock kept by AccountInfo.
 */
using System;
using System.Collections.Generic;

public class Account
{
	public enum EWorldBossStatus
	{
		NONE,
		WAITING,
		ALIVE,
		DEAD,
		GETAWAY
	}

	public string UID = string.Empty;
	public string NickName = string.Empty;
	/// <summary>
	/// Counters are kept as decimal strings. PrevLevel is compared with Level by
	/// AccountInfo.CheckAccountLevelUP_SyncKey to detect a level-up.
	/// </summary>
	public string Level = "1";
	public string PrevLevel = "1";
	public string Exp = "0";
	public string PrevExp = "0";
	public string Gem = "0";
	public string Gold = "0";
	public string Key = "0";
	public string Key_Max = "0";
	public string PrevKey_Max = "0";
	public string Heart = "0";
	public string Heart_Max = "0";
	public string PrevHeart_Max = "0";
	public string Hammer = "0";
	public string DeckIndex = "0";
	public string Runes = "0";
	public string GuildCoin = "0";
	public string defStone = "0";
	public string meleeStone = "0";
	public string rangeStone = "0";
	public string healStone = "0";
	public string chooseTicket = "0";
	public string exchangeTicket = "0";
	public string RemainedSpeedUP = "0";
	public string RemainedExpUP = "0";
	public string RemainedMegaphone = "0";
	public string PurchasePointMonth = "0";
	public string PurchasePointAllTime = "0";
	public string Friend_InviteNum = "0";
	public string Friend_CommendedNum = "0";
	public string SharedHeroUID = string.Empty;
	public int SharedHeroResIndex;
	public int[] AddHeroRemainCoolTime = new int[4];
	public string TutorialStep = "0";
	public int TutorialStep2;
	public PopupUI_Tutorial.eTutorialStep tutorialStep;
	public string AccountSanction = "0";
	public string Arena_LastRanking = "0";
	public string Arena_LastRankingRate = "0";
	public float Arena_PassedTimeAfterUpdated;
	public int ArenaCount;
	public int ArenaMax = 10;
	public int ArenaPartyFormation;
	public byte ArenaRankGrade;
	public int ArenaSuccessiveCount;
	public bool bFristRecharge;
	public bool bGuildVSJoin;
	public bool AllowRecvMsg = true;
	public int CombineCount;
	public int CombinePoint;
	public int FriendBattleKey;
	public int FriendDeleteCount;
	public int InviteFriendCount;
	public int InviteFriendStackCount;
	/// <summary>
	/// Keyed by user ID; SetInviteFriend overwrites the time of an existing entry.
	/// </summary>
	public Dictionary<string, string> InviteFriends = new Dictionary<string, string>();
	/// <summary>
	/// HasGuild treats "0", null and empty as having no guild.
	/// </summary>
	public string Guild_ID = "0";
	public GuildUserInfo.EGrade Guild_MyGrade = GuildUserInfo.EGrade.Normal;
	public string Guild_GiveHeartCount = string.Empty;
	public int Guild_GiveHeartType;
	public string Guild_CoolTimeGiveHeart = string.Empty;
	public string Guild_TowerDefensePlayNum = string.Empty;
	public string Guild_TowerDefenseScore = string.Empty;
	public int GuildPresentGrade;
	public DateTime GuildPresentValidTime = DateTime.MinValue;
	public int HeroBattleCount = 10;
	public int HeroBattleMax = 10;
	public float HeroBattle_PassedTimeAfterUpdated;
	public string HeroMatchLastRanking = "0";
	public string HeroMatchNum = "0";
	public string HeroMatchPoint = "0";
	public string HeroMatchRanking = "0";
	public string HeroMatchWinNum = "0";
	public int InfinityTowerCurrentFloor;
	public int StoryModeCurrentMap;
	public float Key_PassedTimeAfterUpdated;
	public int lastDifficulty;
	/// <summary>
	/// Inventory sizes are floats; the Total properties add base and extra and then truncate to
	/// int.
	/// </summary>
	public float MaxItemInvenCount;
	public float MaxHeroInvenCount;
	public float MaxBadgeInvenCount;
	public float AddItemInvenCount;
	public float AddHeroInvenCount;
	public float AddBadgeInvenCount;
	public int MaxExpandInvenCount;
	public float MedicineAtkCount;
	public float MedicineDefCount;
	public float MedicineHPCount;
	public float BigExpPotionCount;
	public float MiddleExpPotionCount;
	public float SmallExpPotionCount;
	public int NewbieRewardIndex;
	public int Relic_CurrentStep;
	public int Relic_Ancient_Num;
	public int Relic_MagicMeal_Num;
	public float Relic_PassedTimeAfterUpdated;
	public int Relic_TicketCount;
	public int Relic_TicketMax;
	public int SCModeTowerAttackGameCount;
	public string SCModeTowerClearTime = string.Empty;
	public float SCModeTowerStageHeaven;
	public float SCModeTowerStageHell;
	public int TimeAttackGameKey;
	public int TimeAttackMaxGameCount;
	public int TimeAttackMinMyKey;
	public int VIPExp;
	public int VIPLevel;
	public string TowerDefense_PlayNum_Day = "0";
	public string TowerDefense_Point = "0";
	public string TowerDefense_Ranking = "0";
	public string TowerDefense_RankingRate = "0";
	public string TowerDefense_LastPoint = "0";
	public string TowerDefense_LastRanking = "0";
	public string TowerDefense_LastRankingRate = "0";
	public string TowerDefense_BossIndex = "0";
	/// <summary>
	/// HP and max HP feed UpdateBossStatus and AccountInfo.GetWorldBossHPRate.
	/// </summary>
	public double TowerDefense_BossHP;
	public double TowerDefense_BossMaxHP;
	public EWorldBossStatus TowerDefense_BossStatus = EWorldBossStatus.NONE;
	/// <summary>
	/// UpdateBossStatus reports NONE while either the start or end date is at or before
	/// Utility.Game.DEFAULT_DATE_TIME.
	/// </summary>
	public DateTime TowerDefense_StartDate = DateTime.MinValue;
	public DateTime TowerDefense_EndDate = DateTime.MinValue;
	public DateTime TowerDefense_LastStartDate = DateTime.MinValue;
	public DateTime TowerDefense_EnterCoolTimeEndDate = DateTime.MinValue;

	/// <summary>
	/// The cast truncates; for example, a base of 50 and an extra of 10.5 give 60.
	/// </summary>
	public int TotalItemInvenCount { get { return (int)(MaxItemInvenCount + AddItemInvenCount); } }
	public int TotalHeroInvenCount { get { return (int)(MaxHeroInvenCount + AddHeroInvenCount); } }
	public int TotalBadgeInvenCount { get { return (int)(MaxBadgeInvenCount + AddBadgeInvenCount); } }

	public bool HasGuild()
	{
		return !string.IsNullOrEmpty(Guild_ID) && Guild_ID != "0";
	}

	public void SetInviteFriend(string userID, string time)
	{
		// Adds the user or replaces its time if already present.
		InviteFriends[userID] = time;
	}

	// 서버 시간으로 월드보스 상태를 갱신
	public void UpdateBossStatus()
	{
		// Uses the estimated server clock, not the device clock.
		DateTime now = Singleton<AccountInfo>.instance.serverTime;
		// The first matching check wins: missing dates give NONE, before the start gives WAITING,
		// zero or negative HP gives DEAD even after the end date, past the end gives GETAWAY, and
		// otherwise ALIVE. For example, HP 0 with now past the end gives DEAD, not GETAWAY.
		if (TowerDefense_StartDate <= Utility.Game.DEFAULT_DATE_TIME || TowerDefense_EndDate <= Utility.Game.DEFAULT_DATE_TIME)
			TowerDefense_BossStatus = EWorldBossStatus.NONE;
		else if (now < TowerDefense_StartDate)
			TowerDefense_BossStatus = EWorldBossStatus.WAITING;
		else if (TowerDefense_BossHP <= 0)
			TowerDefense_BossStatus = EWorldBossStatus.DEAD;
		else if (now >= TowerDefense_EndDate)
			TowerDefense_BossStatus = EWorldBossStatus.GETAWAY;
		else
			TowerDefense_BossStatus = EWorldBossStatus.ALIVE;
	}
}
