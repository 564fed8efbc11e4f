/*
 * Equipment item parsed from server JSON. SetProperty fills identity, enchant, slot and transcend
 * values, and SetOptionList rebuilds up to four options. GetOptionGauge places the two base
 * options within the item-status table's ranges, both for display and for the smelt test.
 */
using System.Collections.Generic;
using SimpleJSON;

public class EquipmentInfo : Itemable
{
	public const int MAX_OPTION_COUNT = 4;

	public float Enchant;
	public int Enchant_Point;
	public int EnchantScore;
	public string EquipSlot = "0";
	public int isEquip;
	public int TranscendValue;
	public List<ItemOptionInfo> OptionList = new List<ItemOptionInfo>();

	public int OptionCount { get { return OptionList.Count; } }

	public override EType GetType() { return EType.Equipment; }
	/// <summary>
	/// EquipSlot holds the slot number as text; SetProperty writes it from the JSON integer and it
	/// is parsed back here.
	/// </summary>
	public override EEquipSlot GetEquipSlot() { return (EEquipSlot)int.Parse(EquipSlot); }
	public override bool IsEquip() { return isEquip != 0; }
	public override void SetEquip(bool bEquip) { isEquip = bEquip ? 1 : 0; }
	public override float GetEnchant() { return Enchant; }
	public override int GetEnchantPoint() { return Enchant_Point; }
	public override int GetTranscendValue() { return TranscendValue; }
	public override bool IsTranscend() { return TranscendValue > 0; }
	/// <summary>
	/// Counts as smelted once either base option's gauge is above 0, that is, above its minimum or
	/// with an empty range.
	/// </summary>
	public override bool IsSmelt() { return GetOptionGauge(0) > 0.0f || GetOptionGauge(1) > 0.0f; }

	public void SetProperty(JSONNode data)
	{
		UID = data["item_seq"].Value;
		ResID = data["item_index"].AsInt;
		Grade = data["grade"].AsFloat;
		Enchant = data["enchant"].AsFloat;
		Enchant_Point = data["enchant_point"].AsInt;
		EnchantScore = data["reinforce_count"].AsInt;
		EquipSlot = data["slot"].AsInt.ToString();
		isEquip = data["is_equip"].AsInt;
		TranscendValue = data["transcend_value"].AsInt;
	}

	// 기본 옵션 2개는 ResItemStataus 의 종류, 초월 옵션은 stat_typeN 으로 받는다
	public void SetOptionList(JSONNode data)
	{
		OptionList.Clear();
		ResItemStataus res = ResouceManager.instance.GetItemStatus(ResID);
		for (int i = 1; i <= MAX_OPTION_COUNT; ++i)
		{
			string value = data["stat" + i].Value;
			if (string.IsNullOrEmpty(value))
				continue;

			Utility.Game.EItemStatus type;
			// Options 1 and 2 take their type from the item-status row when one exists; later
			// options, or any option without a row, use stat_typeN. Options past the second are
			// graded Rare by position alone.
			if (i == 1 && res != null)
				type = res.Status01;
			else if (i == 2 && res != null)
				type = res.Status02;
			else
				type = (Utility.Game.EItemStatus)data["stat_type" + i].AsInt;
			OptionList.Add(new ItemOptionInfo(type, float.Parse(value), i > 2 ? ResOptionSkill.eOptionGrade.Rare : ResOptionSkill.eOptionGrade.Normal));
		}
	}

	// 0 ~ 1 : 최소값에서 최대값까지 얼마나 올라왔는지
	public float GetOptionGauge(int index)
	{
		ResItemStataus res = ResouceManager.instance.GetItemStatus(ResID);
		// Only the first two options have a range; other indexes, a missing row or a missing
		// option give 0.
		if (res == null || index >= OptionList.Count || index > 1)
			return 0.0f;

		float min = index == 0 ? res.ValueMin01 : res.ValueMin02;
		float max = index == 0 ? res.ValueMax01 : res.ValueMax02;
		// An empty or inverted range counts as full.
		if (max <= min)
			return 1.0f;

		// Example: min 10, max 30 and value 25 give (25-10)/20 = 0.75; values outside the range
		// clamp to 0 or 1.
		return UnityEngine.Mathf.Clamp01((OptionList[index].Option_Value - min) / (max - min));
	}

	public string GetValueText(int index)
	{
		if (index >= OptionList.Count)
			return string.Empty;

		return OptionList[index].Option_Value.ToString("0.##");
	}

	public string GetValueRangeText(int index)
	{
		ResItemStataus res = ResouceManager.instance.GetItemStatus(ResID);
		// Range text exists only for options 0 and 1, for example "10~30", and is returned whether
		// or not that option is present.
		if (res == null || index > 1)
			return string.Empty;

		return index == 0 ? string.Format("{0:0.##}~{1:0.##}", res.ValueMin01, res.ValueMax01) : string.Format("{0:0.##}~{1:0.##}", res.ValueMin02, res.ValueMax02);
	}
}
