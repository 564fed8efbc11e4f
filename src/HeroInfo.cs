/*
 * Client record of one owned hero: level, enchant, transcend, skill tree and medicine counters,
 * plus the UIDs of three equipment pieces and six badges. SetExtraInfo reloads badges, costume and
 * immortal skills from JSON and treats an empty or "0" badge value as an empty slot. SetEquip and
 * UnEquip change a badge slot field and the badge's isEquip flag together. The immortal-skill
 * change cooldown is stored as a start time and ends a configured number of days later, measured
 * against the account's server time.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class HeroInfo
{
	public enum EMedicineType
	{
		ATK,
		DEF,
		HP
	}

	public string UID = string.Empty;
	public string OwnerAccountID = string.Empty;
	public int ResID;
	public string Type = "0";
	public float Level = 1;
	public float PrevLevel = 1;
	public float Grade;
	public float Enchant;
	public float PrevEnchant;
	public int EnchantPoint;
	public int EnchantScore;
	public float Exp;
	public float PrevExp;
	public float Transcend;
	public string WeaponID = string.Empty;
	public string ArmorID = string.Empty;
	public string AccessoryID = string.Empty;
	public string ChampionBadgeID = string.Empty;
	public string CureBadgeID = string.Empty;
	public string GuardianBadgeID = string.Empty;
	public string MagicalpowersBadgeID = string.Empty;
	public string HeavenBadgeID = string.Empty;
	public string HellBadgeID = string.Empty;
	public int CostumeID;
	public string MakeTime = string.Empty;
	public float TreeSkillIndex;
	public float TreeSkillIndex_Raid;
	public int TreeSkillPoint;
	public int TreeSkillPoint_Raid;
	public int TreeSkillLevel;
	public int RebirthCount;
	public float ImmortalSkillIndex1;
	public float ImmortalSkillIndex2;
	public float MedicineUseAtk;
	public float MedicineUseDef;
	public float MedicineUseHp;
	public bool bIsNew;
	public DateTime ImmortalChangeCoolTimeEnd = DateTime.MinValue;

	/// <summary>
	/// Any Transcend value of 2 or more counts as a second transcend.
	/// </summary>
	public bool Is2ndTranscend { get { return Transcend >= 2.0f; } }
	public bool IsImmortalWarrior { get { return Grade >= 11; } }
	// 재료 영웅 (type 1: 재료, 3: 이벤트 재료, 4: 초월 재료)
	public bool IsOnlyEnchant { get { return Type == "1" || Type == "3" || Type == "4"; } }
	/// <summary>
	/// Each medicine cap is five per grade-plus-transcend point, e.g. Grade 5 with Transcend 1
	/// allows 30.
	/// </summary>
	public float MaxMedicineUseAtk { get { return (Grade + Transcend) * 5; } }
	public float MaxMedicineUseDef { get { return (Grade + Transcend) * 5; } }
	public float MaxMedicineUseHp { get { return (Grade + Transcend) * 5; } }

	public bool IsEquipItem()
	{
		// True when any of the nine slot fields holds a non-empty UID.
		return !string.IsNullOrEmpty(WeaponID) || !string.IsNullOrEmpty(ArmorID) || !string.IsNullOrEmpty(AccessoryID)
			|| !string.IsNullOrEmpty(ChampionBadgeID) || !string.IsNullOrEmpty(CureBadgeID) || !string.IsNullOrEmpty(GuardianBadgeID)
			|| !string.IsNullOrEmpty(MagicalpowersBadgeID) || !string.IsNullOrEmpty(HeavenBadgeID) || !string.IsNullOrEmpty(HellBadgeID);
	}

	public void ClearExtraInfo()
	{
		ChampionBadgeID = CureBadgeID = GuardianBadgeID = string.Empty;
		MagicalpowersBadgeID = HeavenBadgeID = HellBadgeID = string.Empty;
		CostumeID = 0;
		ImmortalSkillIndex1 = ImmortalSkillIndex2 = 0;
	}

	// 뱃지, 코스튬, 불사조 스킬
	public void SetExtraInfo(JSONNode data)
	{
		ClearExtraInfo();
		ChampionBadgeID = SeqOf(data["champion_badge_index"]);
		CureBadgeID = SeqOf(data["cure_badge_index"]);
		GuardianBadgeID = SeqOf(data["guardian_badge_index"]);
		MagicalpowersBadgeID = SeqOf(data["magicalpowers_badge_index"]);
		HeavenBadgeID = SeqOf(data["heaven_badge_index"]);
		HellBadgeID = SeqOf(data["hell_badge_index"]);
		CostumeID = data["costume_index"].AsInt;
		ImmortalSkillIndex1 = data["feature_skill_1"].AsFloat;
		ImmortalSkillIndex2 = data["feature_skill_2"].AsFloat;
	}

	static string SeqOf(JSONNode node)
	{
		string seq = node.Value;
		// Mapping "0" to empty lets every slot check use IsNullOrEmpty alone.
		return (string.IsNullOrEmpty(seq) || seq == "0") ? string.Empty : seq;
	}

	public void SetImmortalChangeCoolTimeDay(string time)
	{
		// Text that will not parse resets the value to MinValue, which
		// GetImmortalChangeCoomTimeRemain reads as no cooldown.
		if (!DateTime.TryParse(time, out ImmortalChangeCoolTimeEnd))
			ImmortalChangeCoolTimeEnd = DateTime.MinValue;
	}

	public TimeSpan GetImmortalChangeCoomTimeRemain()
	{
		if (ImmortalChangeCoolTimeEnd == DateTime.MinValue)
			return TimeSpan.Zero;

		// Stored time plus the configured days, minus server time. With 3 days configured and a
		// stored time one day before server time, 2 days remain. A negative result is clamped to
		// zero.
		TimeSpan remain = ImmortalChangeCoolTimeEnd.AddDays(ResouceManager.instance.ImmortalChangeCoolTimeDay).Subtract(Singleton<AccountInfo>.instance.serverTime);
		return remain > TimeSpan.Zero ? remain : TimeSpan.Zero;
	}

	public void SetEquip(BadgeInfo badge)
	{
		// The slot comes from the badge. A slot with no badge case, such as Weapon, leaves every
		// field unchanged, and only isEquip is set.
		SetBadgeID(badge.GetEquipSlot(), badge.UID);
		badge.isEquip = 1;
	}

	public void UnEquip(BadgeInfo badge)
	{
		SetBadgeID(badge.GetEquipSlot(), string.Empty);
		badge.isEquip = 0;
	}

	void SetBadgeID(Itemable.EEquipSlot slot, string uid)
	{
		switch (slot)
		{
			case Itemable.EEquipSlot.ChampionBadge: ChampionBadgeID = uid; break;
			case Itemable.EEquipSlot.CureBadge: CureBadgeID = uid; break;
			case Itemable.EEquipSlot.GuardianBadge: GuardianBadgeID = uid; break;
			case Itemable.EEquipSlot.MagicalpowersBadge: MagicalpowersBadgeID = uid; break;
			case Itemable.EEquipSlot.HeavenBadge: HeavenBadgeID = uid; break;
			case Itemable.EEquipSlot.HellBadge: HellBadgeID = uid; break;
		}
	}

	public void GetEquippedItemDic(ref Dictionary<string, Itemable> items)
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		// The caller's dictionary is added to, not cleared. An empty or unknown UID finds no item
		// and is skipped, and a repeated UID overwrites its own entry.
		foreach (string uid in new string[] { WeaponID, ArmorID, AccessoryID })
		{
			EquipmentInfo equip = account.GetEquipment(uid);
			if (equip != null)
				items[uid] = equip;
		}
		foreach (string uid in new string[] { ChampionBadgeID, CureBadgeID, GuardianBadgeID, MagicalpowersBadgeID, HeavenBadgeID, HellBadgeID })
		{
			BadgeInfo badge = account.GetBadge(uid);
			if (badge != null)
				items[uid] = badge;
		}
	}
}
