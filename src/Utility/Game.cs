/*
 * Shared game helpers. Server-sent tuning values live in mutable static fields that other code
 * sets and reads. The methods turn resource data, account state and local preferences into display
 * strings, sprite names, levels and experience, costs and damage. Experience, chapter and boss
 * lookups go through ResouceManager.instance, and timers use Singleton<AccountInfo>.instance
 * measured against its serverTime. GetBasicD feeds AAA, which also runs the attacker's buffs
 * around Victim.TakeDamage.
 */
using System;
using System.Text;
using UnityEngine;

namespace Utility
{
	// 게임 전반의 상수, 서버가 내려 주는 설정 값, 그리고 여러 화면이 함께 쓰는 도움 함수.
	public static class Game
	{
		public enum ELanguage
		{
			Kr,
			En,
			Th,
			Cn,
			Jp,
		}

		// 장비 옵션 (ResItemStataus, ResOptionSkill 과 같은 순서).
		public enum EItemStatus
		{
			None,
			MaxHP,
			Move,
			Healing,
			Penetration,
			PenetrationDecrease,
			Target,
			Stun,
			Immune,
			ImmuneAttack,
			ImmuneDecrease,
			Invincible,
			Reflect,
			Curse,
			Bleeding,
			Blind,
			BossDamageUP,
			BossDamagedDown,
			CriticalDecrease,
			CriticalHp,
			CriticalRateDecrease,
			DamageHP,
			DodgeHP,
			DebuffResistance,
			DistempResistance,
			Fascinated,
			MeleeDecrease,
			RangeDecrease,
			Paralysis,
			PoisonDamage,
			RemoveBuffOfEnemy,
			Seal,
			ThunderDamage,
		}

		public enum EPurcahseType
		{
			Normal,
			Friend,		// 메일(선물)로 친구에게 사 준다.
		}

		/// <summary>
		/// These are shared static scratch builders, so one caller must be done with a builder
		/// before another reuses it.
		/// </summary>
		public static StringBuilder stringBuilder = new StringBuilder();
		public static StringBuilder stringBuilder2 = new StringBuilder();

		public static ELanguage LanguageConfig = ELanguage.Kr;

		/// <summary>
		/// Any time at or before this value counts as unset; see IsCheckDefaultTime.
		/// </summary>
		public static readonly DateTime DEFAULT_DATE_TIME = new DateTime(2000, 1, 1);

		public const int DOMINION_MODE_LAND_NONE = 0;
		public const int DOMINION_MODE_LAND_MAX = 7;
		public const float DOMINION_MODE_BUFF_MIN = 5.0f;
		public const float DOMINION_MODE_BUFF_MAX = 15.0f;
		public const int GUILD_VS_MAX_TEAM_SCORE = 30;
		public const int GUILD_VS_MAX_GUARDIAN_COUNT = 10;
		/// <summary>
		/// This limit is static rather than const, so unlike its neighbours it can be reassigned at
		/// runtime.
		/// </summary>
		public static int GUILD_VS_MAX_BATTLE_COUNT = 5;
		public const int GUILD_VS_MAX_FORTRESS_COUNT = 5;
		public static int GUILD_VS_TOTAL_BATTLE_COUNT = 10;		// 서버 값.
		public const int GUILD_RAID_SCORE_CAL_COUNT_MAX = 20;
		public const int BOSS_DEF_JOIN_COUNT_MAX = 5;
		public const int BOSS_DEF_ENTER_COOLTIME_MAX = 30;		// 분.
		public const int BOSS_DEF_GEM_PER_MINUTE = 1;			// 남은 입장 대기 시간 1분마다 보석.
		public const double WORLD_BOSS_MUL_VALUE = 100.0;		// 월드 보스 체력 표시 배율.
		public const float MEDICINE_BUFF_STAT_PER = 1.0f;		// 영약 하나마다 능력치 %.
		public const int INVEN_ONCE_EXPAND_COUNT = 5;
		public const int INVEN_EXPAND_ALARM_COUNT = 5;
		public const int HERO_RELIC_LEVEL_MAX = 40;
		public const int HERO_MAX_ENCHANT = 10;
		public const int SMITH_MODEL_ID = 9001;					// 대장장이 모델.
		public static readonly Color ITEM_STAT_NORMAL_COLOR = new Color(1.0f, 1.0f, 1.0f);
		public static readonly Color ITEM_STAT_RARE_COLOR = new Color(1.0f, 0.8f, 0.2f);
		public static readonly string[] ChampionsGrade = { "", "[C0C0C0]", "[FFD700]", "[00FFFF]", "[FF00FF]" };

		public const string DefaultHeroSkillIconName = "Icon_Skill_Lock";
		public const string DefaultHeroSkillIconName_LevelUP = "Icon_Skill_LevelUp";
		public const string DefaultRacialSkillIconName = "Icon_Skill_Racial";
		public const string DefaultRelicSkillIconName = "Icon_Skill_Relic";

		// 서버 값 (StartLoadInfo, ValueState).
		public static int ArenaHeroMeleeRate;
		public static int ArenaHeroRangeRate;
		public static int ArenaHeroMeleeSeconds;
		public static int ArenaHeroRangeSeconds;
		public static int BattleHeroMeleeRate;
		public static int BattleHeroRangeRate;
		public static int BattleHeroMeleeSeconds;
		public static int BattleHeroRangeSeconds;
		public static int DefenceGold;
		public static int AutoRestartLevel;
		public static float EnchantDelayTime;
		public static bool UseMentee = true;
		public static int BigExpUPValue;
		public static int MiddleExpUPValue;
		public static int SmallExpUPValue;

		/// <summary>
		/// Entries are matched as plain substrings of the lowercased input, so a name that only
		/// contains a short entry is also caught.
		/// </summary>
		private static readonly string[] m_FilterWords = { "admin", "gm", "운영자", "관리자", "fuck", "shit", "씨발", "개새끼" };
		/// <summary>
		/// Set on the first exception handled and never cleared.
		/// </summary>
		private static bool m_bLogException;

		public static void SetExpPotionTable(int iBig, int iMiddle, int iSmall)
		{
			BigExpUPValue = iBig;
			MiddleExpUPValue = iMiddle;
			SmallExpUPValue = iSmall;
		}

		// 기본값(초기화되지 않은) 시각이면 참.
		public static bool IsCheckDefaultTime(ref DateTime InTime)
		{
			// The ref parameter is only read. default(DateTime) and every date up to
			// DEFAULT_DATE_TIME return true.
			return InTime <= DEFAULT_DATE_TIME;
		}

		public static string GetDayOfWeekString(DayOfWeek eDay)
		{
			// The key comes from the enum name, for example DayOfWeek_Monday.
			return Localization.Get("DayOfWeek_" + eDay);
		}

		// 입력 글자: 영문, 한글, 숫자만.
		public static bool FilterCharacter_EnKrNumber(string InText)
		{
			// Null or empty input counts as invalid.
			if (string.IsNullOrEmpty(InText))
			{
				return false;
			}

			foreach (char c in InText)
			{
				// Each UTF-16 char is tested on its own. The Hangul range covers only precomposed
				// syllables, so lone jamo, spaces and other scripts fail. Example: "Abc가1" passes
				// and "Ab c" fails.
				bool bValid = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || (c >= '가' && c <= '힣');
				if (!bValid)
				{
					return false;
				}
			}
			return true;
		}

		// 금칙어가 들어 있으면 거짓.
		public static bool CheckFilterNickWord(string InText)
		{
			// Null or empty input gives the same false result as a name with a banned word.
			if (string.IsNullOrEmpty(InText))
			{
				return false;
			}

			// Lowercasing with the invariant culture makes Latin entries match regardless of case.
			string lower = InText.ToLowerInvariant();
			foreach (string word in m_FilterWords)
			{
				if (lower.Contains(word))
				{
					return false;
				}
			}
			return true;
		}

		// 금칙어를 * 로 바꾼다.
		public static string ReplaceFilterWord(string InText)
		{
			if (string.IsNullOrEmpty(InText))
			{
				// Null or empty input is returned unchanged.
				return InText;
			}

			// Match positions found in the lowercased copy are applied to the original. The
			// indices line up because ToLowerInvariant maps char for char and keeps the length.
			StringBuilder sb = new StringBuilder(InText);
			string lower = InText.ToLowerInvariant();
			foreach (string word in m_FilterWords)
			{
				// Each search resumes after the previous match. Example: for entry "gm" and text
				// "xGMgm", the lowercase copy "xgmgm" gives hits at 1 and 3, and the result is
				// "x****".
				for (int i = lower.IndexOf(word, StringComparison.Ordinal); i >= 0; i = lower.IndexOf(word, i + word.Length, StringComparison.Ordinal))
				{
					for (int j = 0; j < word.Length; ++j)
					{
						sb[i + j] = '*';
					}
				}
			}
			return sb.ToString();
		}

		// 영웅/장비/뱃지 인벤토리가 가득 차 있으면 알리고 거짓.
		public static bool CheckFullHeroAndItem(ResultDelegate msgCallbackFullHero, ResultDelegate msgCallbackFullItem)
		{
			// The checks run hero, then equipment, then badge, and stop at the first full one, so
			// at most one popup opens. A null callback skips its checks: a null item callback
			// skips both the equipment and the badge tests.
			AccountInfo info = Singleton<AccountInfo>.instance;
			if (null != msgCallbackFullHero && info.HeroCount >= info.Account.TotalHeroInvenCount)
			{
				return MessageBoxFull("ErrorFullHeroInventory", "UITopInfoDeckTitle", msgCallbackFullHero);
			}
			if (null != msgCallbackFullItem && info.EquipmentCount_InInventory >= info.Account.TotalItemInvenCount)
			{
				return MessageBoxFull("ErrorFullItemInventory", "UITopInfoItemTitle", msgCallbackFullItem);
			}
			// Badges reuse the item callback and the item cancel label.
			if (null != msgCallbackFullItem && info.BadgeCount_InInventory >= info.Account.TotalBadgeInvenCount)
			{
				return MessageBoxFull("ErrorFullBadgeInventory", "UITopInfoItemTitle", msgCallbackFullItem);
			}
			return true;
		}

		private static bool MessageBoxFull(string InNotice, string InCancel, ResultDelegate InCallback)
		{
			// Opens a two-button popup and returns false, which CheckFullHeroAndItem passes
			// straight back.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get(InNotice), InCallback, Localization.Get("WarningTitle"), Localization.Get("Confirm"), Localization.Get(InCancel), TextAlignment.Left);
			return false;
		}

		// 누적 경험치(fExp, 영웅의 Exp)를 레벨 안의 경험치로 바꾸고, 그 레벨의 필요 경험치(limit). GetExp(level) 은 그 레벨이 되는 누적 경험치.
		public static void GetEXP(int iLevel, bool bImmortal, ref float fExp, ref float fLimitExp)
		{
			// Example: with GetExp(5)=100 and GetExp(6)=250, a total of 180 at level 5 becomes 80
			// out of a 150 limit. Totals outside that range are clamped to 0 to 150.
			float fLow = ResouceManager.instance.GetExp(iLevel, bImmortal);
			fLimitExp = ResouceManager.instance.GetExp(iLevel + 1, bImmortal) - fLow;
			fExp = Mathf.Clamp(fExp - fLow, 0.0f, fLimitExp);
		}

		// 누적 경험치 fExp 가 되었을 때의 레벨(afterLv), 그 레벨 안의 경험치(fExp), 그 레벨의 필요 경험치(nextExp).
		public static void GetNextEXP(int iLevel, bool bImmortal, ref float fExp, out float fNextExp, out int iAfterLevel)
		{
			iAfterLevel = iLevel;
			// The total is raised to at least the current level's floor, so the in-level result is
			// never negative.
			fExp = Mathf.Max(fExp, ResouceManager.instance.GetExp(iLevel, bImmortal));
			// Climbs one level at a time while the total reaches the next threshold, and stops at
			// HERO_RELIC_LEVEL_MAX. Example: with GetExp(6)=250 and GetExp(7)=400, a total of 420
			// from level 5 ends at level 7.
			while (iAfterLevel < HERO_RELIC_LEVEL_MAX && fExp >= ResouceManager.instance.GetExp(iAfterLevel + 1, bImmortal))
				++iAfterLevel;
			float fLow = ResouceManager.instance.GetExp(iAfterLevel, bImmortal);
			fNextExp = ResouceManager.instance.GetExp(iAfterLevel + 1, bImmortal) - fLow;
			// At the cap the loop cannot raise the level further, so the remaining fExp can exceed
			// fNextExp.
			fExp -= fLow;
		}

		public static int GetHeroMaxEnchant(int iTranscend)
		{
			// Example: two transcendences give 10 + 2 × 5 = 20.
			return HERO_MAX_ENCHANT + iTranscend * 5;
		}

		// 영약 최대 사용 수: 등급마다 5, 레벨 10 마다 1.
		public static float GetMaxMedicineCount(ItemRes.EItemType eType, float fGrade, float fLevel)
		{
			// Example: grade 3 at level 47 gives 15 + 4 = 19.
			return fGrade * 5.0f + Mathf.Floor(fLevel / 10.0f);
		}

		public static string GetMedicineBuffDesc(HeroInfo.EMedicineType eType)
		{
			// The percentage is cast to int, so 1.0 shows as 1.
			return string.Format(Localization.Get("MedicineBuffDesc" + eType), (int)MEDICINE_BUFF_STAT_PER);
		}

		public static string GetOptionName(EItemStatus eStatus)
		{
			return Localization.Get("ItemStatus_" + eStatus);
		}

		public static string GetClassIconName(ResCreature.eClassType eClass)
		{
			return "Icon_Class_" + eClass;
		}

		public static string GetSpArenaRankGrade(int iGrade)
		{
			// D2 pads to two digits, for example grade 3 gives Icon_ArenaRank_03.
			return string.Format("Icon_ArenaRank_{0:D2}", iGrade);
		}

		public static string GetSpNameByGradeInBattle(int iGrade)
		{
			return string.Format("Battle_Grade_{0}", iGrade);
		}

		public static string GetSpNameByGradeInLobby(int iGrade, bool b2ndTranscend = false)
		{
			return string.Format(b2ndTranscend ? "Lobby_Grade_{0}_2nd" : "Lobby_Grade_{0}", iGrade);
		}

		public static string GetSpNameGradeBG(float fGrade, bool bTranscend)
		{
			// The grade is truncated, so 4.7 gives Item_GradeBG_4.
			return string.Format(bTranscend ? "Item_GradeBG_{0}_T" : "Item_GradeBG_{0}", (int)fGrade);
		}

		public static string GetSpNameByItemType(ItemRes.EItemType eType)
		{
			return "Icon_ItemType_" + eType;
		}

		// 기간 한정(이벤트) 아이템이면 이벤트 표시를 켠다.
		public static void UpdateSpEventMarkIcon(int iResID, ref UISprite SpEventMark)
		{
			if (SpEventMark == null)
			{
				return;
			}

			ItemRes res = ResouceManager.instance.GetResItem(iResID);
			// The mark is also hidden for an unknown resource ID.
			SpEventMark.gameObject.SetActive(res != null && res.ItemConsumeType == ItemRes.EConsumeType.CType_TimeLimit);
		}

		public static int GetChapterIndex(int iMapIndex)
		{
			// 맵의 막(ActIdx)을 담은 단계 (0 부터)
			ResMap map = ResouceManager.instance.GetResMap(iMapIndex);
			// Chapters are scanned in index order, and the first whose act range contains the
			// map's act wins. An unknown map, or an act outside every chapter, returns 0, the same
			// as the first chapter.
			for (int i = 0; map != null && i < ResouceManager.instance.GetChapterCount(); ++i)
			{
				ResChapter chapter = ResouceManager.instance.GetResChapter(i);
				if (chapter != null && chapter.iStartAct <= map.ActIdx && map.ActIdx <= chapter.iEndAct)
					return i;
			}
			return 0;
		}

		// 맵의 보스 (맵의 스폰 번호가 보스의 번호다)와 맵 번호.
		public static ResCreature GetBossInMap(int iMapIndex, out int iMapPoint)
		{
			ResMap map = ResouceManager.instance.GetResMap(iMapIndex);
			// For a missing map, iMapPoint is 0 and the returned boss is null.
			iMapPoint = (map != null) ? map.Index : 0;
			return (map != null) ? ResouceManager.instance.GetRes(map.SpawnIndex) : null;
		}

		public static int GetLandByActNum(int iActNum)
		{
			// Wraps act numbers onto lands 1 to 7: act 1 gives 1, act 7 gives 7, act 8 gives 1.
			// Act 0 gives 0 and negative acts give less, because C# % keeps the dividend's sign.
			return ((iActNum - 1) % DOMINION_MODE_LAND_MAX) + 1;
		}

		public static string GetLandSpriteName(int iLandIndex)
		{
			return string.Format("Icon_Land_{0:D2}", iLandIndex);
		}

		public static string GetDominionModeLandName(int iLandIndex, bool bColor = false, string InNumberColor = null, string InNameColor = null)
		{
			string name = Localization.Get("DominionLand" + iLandIndex);
			if (!bColor)
			{
				return name;
			}
			// Null color arguments format as empty text, leaving just the number, a period and the
			// name.
			return string.Format("{0}{1}.[-] {2}{3}[-]", InNumberColor, iLandIndex, InNameColor, name);
		}

		public static DateTime GetDominionModeAccountEndTime()
		{
			return Singleton<AccountInfo>.instance.dominionModeJoinEndDate;
		}

		public static void MessageBoxDominionModeAccountTime(ResultDelegate InCallback = null)
		{
			TimeSpan remain = GetDominionModeAccountEndTime() - Singleton<AccountInfo>.instance.serverTime;
			// Hours are truncated from TotalHours and Minutes gives the leftover part. Both floor
			// at 0 once the end time has passed. Example: 2 h 35 m remaining shows 2 and 35.
			string msg = string.Format(Localization.Get("DominionModeAccountTime"), Mathf.Max(0, (int)remain.TotalHours), Mathf.Max(0, remain.Minutes));
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, InCallback);
		}

		// 보스 방어전 입장 대기 시간을 보석으로 없앨 때의 보석 수.
		public static int GetGemCountOfBossDefLastTime()
		{
			TimeSpan remain = Singleton<AccountInfo>.instance.Account.TowerDefense_EnterCoolTimeEndDate - Singleton<AccountInfo>.instance.serverTime;
			// Partial minutes round up, so 10 minutes 1 second costs 11 gems, and a passed end
			// time costs 0.
			return (remain.TotalMinutes > 0) ? Mathf.CeilToInt((float)remain.TotalMinutes) * BOSS_DEF_GEM_PER_MINUTE : 0;
		}

		// 아레나 처치 골드: 기본 100, 나보다 높은 순위를 잡을수록 더.
		public static float GetDeckPointGold(int iEnemyRank, int iAllyRank)
		{
			// Each rank step between the two numbers moves the gold by 10%, with a floor of 10.
			// Example: enemy rank 5 against own rank 3 gives 120, and enemy rank 1 against own
			// rank 20 gives max(10, -90) = 10.
			return Mathf.Max(10.0f, 100.0f * (1.0f + (iEnemyRank - iAllyRank) * 0.1f));
		}

		public static bool IsHideCostume(string InHeroUID)
		{
			// The hero UID itself is the preference key, and only a stored 1 counts as hidden.
			return EncryptedPlayerPrefs.GetInt(InHeroUID) == 1;
		}

		public static bool IsAnimEffectSkip()
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so skipping stays off until
			// SetAnimEffetSkip(true) stores 1.
			return PlayerPrefs.GetInt("AnimEffectSkip") == 1;
		}

		public static void SetAnimEffetSkip(bool bSkip)
		{
			PlayerPrefs.SetInt("AnimEffectSkip", bSkip ? 1 : 0);
		}

		// 기본 피해량: 공격력^2 / (공격력 + 방어력).
		public static float GetBasicD(Unit Attacker, Unit Victim, out float fDefSumLevel)
		{
			// Negative defense counts as 0 and attack below 1 counts as 1, which keeps the divisor
			// positive. Example: attack 100 against defense 100 gives 10000 / 200 = 50, and
			// against defense 0 gives 100. The result never drops below 1.
			fDefSumLevel = Mathf.Max(0.0f, Victim.fDefLevel);
			float fAtk = Mathf.Max(1.0f, Attacker.fAtkLevel);
			return Mathf.Max(1.0f, fAtk * fAtk / (fAtk + fDefSumLevel));
		}

		// 보스 공유 체력 모드의 피해량 (기본 피해 + 스킬/치명타).
		public static float AAA(GameController InGC, Unit Attacker, Unit Victim, Skill sk, float fFrequency)
		{
			float fDefSumLevel;
			// fFrequency scales the base damage before skill and critical effects apply.
			float fDamage = GetBasicD(Attacker, Victim, out fDefSumLevel) * fFrequency;
			bool IsCritical = false;
			// The random critical roll runs only when there is no skill or CalcSkillDamage returns
			// false.
			if (sk == null || !sk.CalcSkillDamage(Attacker, Victim, ref fDamage, ref IsCritical))
			{
				if (Math.IsInRandom(Attacker.GetCriticalRate(), 1000))
				{
					IsCritical = true;
					fDamage *= Attacker.GetCriticalDamageRate();
				}
			}
			// 피해를 입히고 (공격자의 버프가 앞뒤로 관여), 입힌 피해를 돌려준다
			System.Collections.Generic.List<Skill> skills = new System.Collections.Generic.List<Skill>(Attacker.Buffer);
			for (int i = 0; i < skills.Count; ++i)
				skills[i].PreAttack(Attacker, Victim, ref fDamage, ref IsCritical, sk);
			// fDamage is passed by ref, so the returned value is whatever TakeDamage and the
			// PostAttack hooks leave in it.
			Victim.TakeDamage(Attacker, ref fDamage, ref IsCritical, sk, fDefSumLevel, false);
			for (int i = 0; i < skills.Count; ++i)
				skills[i].PostAttack(Attacker, Victim, ref fDamage, ref IsCritical, sk);
			return fDamage;
		}

		public static void CallSoundTake(Skill OwnerSkill, Unit Owner, Unit Target)
		{
			// Plays nothing when the skill, its resource data or the target is missing.
			if (OwnerSkill != null && OwnerSkill.Res_Skill != null && Target != null)
			{
				Singleton<SoundManager>.instance.Active(Target.gameObject, OwnerSkill.Res_Skill.Sound_Take);
			}
		}

		public static void PoolClear()
		{
			Singleton<EffectPool>.instance.Clear();
			Singleton<SoundManager>.instance.Clear();
		}

		public static void ReturnToLobby()
		{
			// FindObjectOfType returns null when no active MainLobbyController is loaded, and then
			// nothing happens.
			MainLobbyController lobby = UnityEngine.Object.FindObjectOfType(typeof(MainLobbyController)) as MainLobbyController;
			if (lobby != null)
			{
				lobby.ForceReturnLobby();
			}
		}

		public static void OpenURL(string InURL)
		{
			Application.OpenURL(InURL);
		}

		// 잡히지 않은 예외: 서버에 보내고 알린 뒤 게임을 멈춘다 (한 번만).
		public static void LogCallback_Exception(string InCondition, string InStackTrace, LogType eType)
		{
			// Non-exception logs are ignored, and once the flag is set every later exception
			// returns here too.
			if (eType != LogType.Exception || m_bLogException)
			{
				return;
			}
			// The flag is set before reporting, so an exception raised while sending the report
			// returns early instead of reporting again.
			m_bLogException = true;

			string dump = InCondition + "\n" + InStackTrace;
			WebProtocol_SendExceptionInfo protocol = (WebProtocol_SendExceptionInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SendExceptionInfo));
			// If the protocol is not found, the report is not sent, but the popup still shows the
			// dump.
			if (protocol != null)
			{
				protocol.dumpText = dump;
				protocol.Request();
			}
			Singleton_PrefabUI<PopupMessageBox_LogException>.instance.MessageBox(dump);
		}
	}
}
