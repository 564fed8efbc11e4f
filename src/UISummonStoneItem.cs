/*
 * Fills one reward row with an icon sprite and label text for summon stones and a few other reward
 * items. Awake caches the child widgets. Each SetData overload then sets the sprite and writes the
 * name and count in one of two ways: as a single "Name X5" line, or, when the prefab has the
 * optional amount label, as the name plus a separate "X5". Text is built in the shared
 * Utility.Game.stringBuilder, which each text-writing overload empties before and after use. The
 * item-type overload maps two types to fixed item codes and forwards them to the ItemRes overload,
 * while GetRewardItemName turns item types into localized names.
 */
using UnityEngine;

public class UISummonStoneItem : MonoBehaviour
{
	UISprite	SpStoneType;
	UILabel		LbReward;
	UILabel		LbAmount;

	void Awake()
	{
		SpStoneType		= transform.FindChild("SP_RewadIcon").GetComponent<UISprite>();
		LbReward		= transform.FindChild("Label").GetComponent<UILabel>();

		// The amount label is optional. When it is absent, LbAmount stays null and the count is
		// appended to the reward label instead.
		Transform LbTran = transform.FindChild("LB_Ambount");
		if (LbTran != null)
		{
			LbAmount	= LbTran.GetComponent<UILabel>();
		}
	}

	public void SetData(ItemRes inItemRes, int Amount)
	{
		// A null item leaves the row unchanged, including its active state.
		if (inItemRes == null)
		{
			return;
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// Emptying the shared builder first discards any text another caller left in it.
		Utility.Game.stringBuilder.Length = 0;
		SpStoneType.spriteName = inItemRes.ItemIconName;
		// Example: name "Stone" with Amount 3 gives "Stone" and "X3" when there is an amount
		// label, or "Stone X3" when there is not.
		if (LbAmount != null)
		{
			LbReward.text = GetRewardItemName(inItemRes.ItemType);
			Utility.Game.stringBuilder.AppendFormat("X{0}", Amount);
			LbAmount.text = Utility.Game.stringBuilder.ToString();
		}
		else
		{
			Utility.Game.stringBuilder.Append(GetRewardItemName(inItemRes.ItemType));
			Utility.Game.stringBuilder.AppendFormat(" X{0}",Amount);
			LbReward.text = Utility.Game.stringBuilder.ToString();
		}

		Utility.Game.stringBuilder.Length = 0;
	}

	public void SetData(ResWeeklyDungeonInfo.EBossType type, int InAmount)
	{
		gameObject.SetActive(true);
		Utility.Game.stringBuilder.Length = 0;
		// Each boss type picks its own stone sprite and localization key; the two text layouts
		// match the ItemRes overload.
		switch (type)
		{
			case ResWeeklyDungeonInfo.EBossType.Defence:
				SpStoneType.spriteName = "summons_stone_yellow";
				if (LbAmount != null)
				{
					LbReward.text = Localization.Get("SummonStone_Defence");
					Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
					LbAmount.text = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Defence"));
					Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
					LbReward.text = Utility.Game.stringBuilder.ToString();
				}
				break;

			case ResWeeklyDungeonInfo.EBossType.Ranged:
				SpStoneType.spriteName = "summons_stone_blue";
				if (LbAmount != null)
				{
					LbReward.text = Localization.Get("SummonStone_Range");
					Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
					LbAmount.text = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Range"));
					Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
					LbReward.text = Utility.Game.stringBuilder.ToString();
				}
				break;

			case ResWeeklyDungeonInfo.EBossType.Melee:
				SpStoneType.spriteName = "summons_stone_red";
				if (LbAmount != null)
				{
					LbReward.text = Localization.Get("SummonStone_Melee");
					Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
					LbAmount.text = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Melee"));
					Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
					LbReward.text = Utility.Game.stringBuilder.ToString();
				}
				break;

			case ResWeeklyDungeonInfo.EBossType.Heal:
				SpStoneType.spriteName = "summons_stone_green";
				if (LbAmount != null)
				{
					LbReward.text = Localization.Get("SummonStone_Heal");
					Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
					LbAmount.text = Utility.Game.stringBuilder.ToString();
				}
				else
				{
					Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Heal"));
					Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
					LbReward.text = Utility.Game.stringBuilder.ToString();
				}
				break;

			// Boss types with no case here hide the row.
			default:
				gameObject.SetActive(false);
				break;
		}

		Utility.Game.stringBuilder.Length = 0;
	}

	/// <summary>
	/// Activates the row first, then looks up a fixed item code for each supported type and lets
	/// the ItemRes overload fill the row. If the lookup returns null, that overload returns early,
	/// so the row stays active with its previous content.
	/// </summary>
	public void SetData(ItemRes.EItemType type, int InAmount)
	{
		gameObject.SetActive(true);
		switch (type)
		{
		case ItemRes.EItemType.ExchangeTicket:
			ItemRes item = ResouceManager.instance.GetResItem(30642);
			SetData(item, InAmount);
			break;

		case ItemRes.EItemType.ChooseStone:
			item = ResouceManager.instance.GetResItem(30643);
			SetData(item, InAmount);
			break;

		// Any other item type hides the row.
		default:
			gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Returns the localized name for the stone, ticket and choose-stone types. Any other type gets
	/// an empty string, which shows as a blank name.
	/// </summary>
	public string GetRewardItemName(ItemRes.EItemType eItemType)
	{
		switch (eItemType)
		{
			case ItemRes.EItemType.DefStone:		return Localization.Get("SummonStone_Defence");
			case ItemRes.EItemType.MeleeStone:		return Localization.Get("SummonStone_Melee");
			case ItemRes.EItemType.RangedStone:		return Localization.Get("SummonStone_Range");
			case ItemRes.EItemType.HealStone:		return Localization.Get("SummonStone_Heal");
			case ItemRes.EItemType.ExchangeTicket:	return Localization.Get("Exchange_Ticket");
			case ItemRes.EItemType.ChooseStone:		return Localization.Get("ChooseStone");
			default:								return string.Empty;
		}
	}
}
