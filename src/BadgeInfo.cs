/*
 * Badge item parsed from server JSON. SetProperty fills identity and equip state, and
 * SetOptionList rebuilds up to four stat options while counting rare against normal ones. The
 * equip slot is derived from the badge type.
 */
using System.Collections.Generic;
using SimpleJSON;

public class BadgeInfo : Itemable
{
	public const int MAX_OPTION_COUNT = 4;

	public int isEquip;
	public int OptionCountNormal;
	public int OptionCountRare;
	public List<ItemOptionInfo> OptionList = new List<ItemOptionInfo>();
	EEquipSlot equipSlot = EEquipSlot.ChampionBadge;

	public int OptionCount { get { return OptionList.Count; } }

	public override EType GetType() { return EType.Badge; }
	public override EEquipSlot GetEquipSlot() { return equipSlot; }
	public override bool IsEquip() { return isEquip != 0; }
	public override void SetEquip(bool bEquip) { isEquip = bEquip ? 1 : 0; }
	public override bool IsSmelt() { return OptionList.Count > 0; }

	// badge_type 0 ~ 5 : Champion, Cure, Guardian, Magicalpowers, Heaven, Hell
	public void SetEquipSlot(int badgeType)
	{
		// The slot is an offset from ChampionBadge, so badge type 2 gives ChampionBadge + 2.
		equipSlot = EEquipSlot.ChampionBadge + badgeType;
	}

	public void SetProperty(JSONNode data)
	{
		UID = data["badge_index"].Value;
		ResID = data["item_index"].AsInt;
		Grade = data["grade"].AsFloat;
		isEquip = data["is_equip"].AsInt;
	}

	public void SetOptionList(JSONNode data)
	{
		OptionList.Clear();
		OptionCountNormal = 0;
		OptionCountRare = 0;
		// Keys are 1-based (stat1 to stat4) and an empty statN is skipped, so the list closes up.
		// For example, if only stat1 and stat3 are set, they land at indexes 0 and 1.
		for (int i = 1; i <= MAX_OPTION_COUNT; ++i)
		{
			string value = data["stat" + i].Value;
			if (string.IsNullOrEmpty(value))
				continue;

			ResOptionSkill.eOptionGrade grade = (ResOptionSkill.eOptionGrade)data["stat_grade" + i].AsInt;
			if (grade == ResOptionSkill.eOptionGrade.Rare)
				++OptionCountRare;
			else
				++OptionCountNormal;
			// float.Parse follows the current culture and throws on text it cannot read.
			OptionList.Add(new ItemOptionInfo((Utility.Game.EItemStatus)data["stat_type" + i].AsInt, float.Parse(value), grade));
		}
	}

	public string GetValueText(int index)
	{
		// An index past the end yields an empty string; values show at most two decimals, so 12.5
		// shows as "12.5".
		if (index >= OptionList.Count)
			return string.Empty;

		return OptionList[index].Option_Value.ToString("0.##");
	}
}
