/*
 * Sums the option values of every item a hero has equipped, equipment and badges alike.
 * SetHeroInfo fetches the equipped items and passes them to SetEquipInfoFromDic. That method
 * zeroes all totals and rebuilds them, so each call replaces the previous result rather than
 * adding to it. Totals are kept twice: per status in m_Values, read through GetItemStatusValue,
 * and for six display stats in the public fields that Add fills.
 */
using System.Collections.Generic;

// 영웅이 착용한 장비와 뱃지 옵션의 합
public class Equipments
{
	public float AtkLevel;
	public float DefLevel;
	public float HP;
	public float Critical;
	public float CriticalRate;
	public float AtkSpeed;
	Dictionary<Utility.Game.EItemStatus, float> m_Values = new Dictionary<Utility.Game.EItemStatus, float>();

	public void SetHeroInfo(HeroInfo hero)
	{
		Dictionary<string, Itemable> items = new Dictionary<string, Itemable>();
		hero.GetEquippedItemDic(ref items);
		SetEquipInfoFromDic(hero, items);
	}

	public void SetEquipInfoFromDic(HeroInfo hero, Dictionary<string, Itemable> items)
	{
		// Resetting first means the same item set always gives the same totals, however often it
		// is applied.
		AtkLevel = DefLevel = HP = Critical = CriticalRate = AtkSpeed = 0;
		m_Values.Clear();
		foreach (Itemable item in items.Values)
		{
			List<ItemOptionInfo> options = item is EquipmentInfo ? ((EquipmentInfo)item).OptionList : ((BadgeInfo)item).OptionList;
			foreach (ItemOptionInfo option in options)
			{
				// Options of the same status on different items accumulate: 5 AtkLevel on a weapon
				// and 3 on a badge give 8.
				m_Values[option.Option_TypeForDisplay] = GetItemStatusValue(option.Option_TypeForDisplay) + option.Option_Value;
				Add(option.Option_TypeForDisplay.ToString(), option.Option_Value);
			}
		}
	}

	public float GetItemStatusValue(Utility.Game.EItemStatus status)
	{
		float value;
		return m_Values.TryGetValue(status, out value) ? value : 0.0f;
	}

	// 화면에 보이는 기본 능력치
	void Add(string status, float value)
	{
		// Matches on the enum value's name; statuses outside these six cases are kept only in
		// m_Values. The name MaxHP feeds the HP field.
		switch (status)
		{
			case "AtkLevel": AtkLevel += value; break;
			case "DefLevel": DefLevel += value; break;
			case "MaxHP": HP += value; break;
			case "Critical": Critical += value; break;
			case "CriticalRate": CriticalRate += value; break;
			case "AtkSpeed": AtkSpeed += value; break;
		}
	}
}
