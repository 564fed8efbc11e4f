/*
 * Applies one reward JSON node, or an array of them handled one by one, to the account, choosing
 * the path by the item type looked up from item_index. Heroes, equipment and badges become new
 * account entries. A global buff fills a buff slot, and other types change a count through Apply.
 * Each path overwrites the public fields with what it received, so only the latest reward of each
 * kind is remembered. OpenRewardMessageBox later reads those fields to fill and open the popups,
 * and Reset empties them.
 */
using UnityEngine;
using SimpleJSON;

// 서버가 준 보상 한 건(영웅, 장비, 뱃지, 재화)을 계정에 넣고, 마지막으로 받은 것을 결과창/메시지 박스에 보여 주려고 기억한다.
public class GameRewardItem : Singleton<GameRewardItem>
{
	public override void Init()
	{
		// Keeps this object, and so the remembered reward, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	public string gainedHeroes;			// 받은 영웅 UID
	public string gainedEquipments;		// 받은 장비(또는 뱃지) UID
	public bool IsEquipmentType;		// gainedEquipments 가 장비면 true, 뱃지면 false
	public string ItemName;				// 재화 보상의 이름, 아이콘, 수량
	public string IconName;
	public int iAddAmount;

	public void Reset()
	{
		// With all strings null, OpenRewardMessageBox adds nothing until new rewards arrive.
		gainedHeroes = gainedEquipments = ItemName = IconName = null;
		IsEquipmentType = false;
		iAddAmount = 0;
	}

	// node 는 보상 하나 또는 보상 배열. 남은 수량 등은 node 에 없으면 응답 전체(ack)에서 찾는다.
	public void RecvRewardItem(JSONNode node, JSONNode ack = null)
	{
		if (node == null)
			return;
		// A node that is not an object is treated as an array, and each element recurses with the
		// same ack; two gold rewards in one array leave the second one's name and amount shown.
		if (node.AsObject == null)
		{
			for (int i = 0; i < node.Count; ++i)
				RecvRewardItem(node[i], ack);
			return;
		}

		ItemRes res = ResouceManager.instance.GetResItem(node["item_index"].AsInt);
		// Mailbox rewards leave the account and the remembered fields untouched.
		if (res == null || node["message_send"].AsInt != 0)		// 우편함으로 간 보상은 받을 때 처리된다.
			return;

		switch (res.ItemType)
		{
		case ItemRes.EItemType.Hero:
			TakeHeroEx(node);
			break;
		case ItemRes.EItemType.Weapon:
		case ItemRes.EItemType.Armor:
		case ItemRes.EItemType.Acces:
			TakeItem(node);
			break;
		case ItemRes.EItemType.Badge:
			TakeBadge(node);
			break;
		case ItemRes.EItemType.GlobalBuff:
			// Taken from the reward node if present there, otherwise from the whole response.
			JSONNode buff = Find(node, ack, "buff_info");
			GlobalBuff[] buffs = Singleton<AccountInfo>.instance.gBuffArray;
			int slot = buff["slot"].AsInt;
			// Written only when the slot index fits inside gBuffArray.
			if (buff != null && slot < buffs.Length)
			{
				buffs[slot].BuffIndex = buff["buff_index"].Value;
				buffs[slot].consumeType = buff["consumetype"].AsInt;
				buffs[slot].count = buff["count"].AsInt;
				buffs[slot].expire = buff["expire"].Value;
			}
			// A buff changes no count; only its name, icon and amount are remembered.
			SetShown(res, node["add_amount"] != null ? node["add_amount"].AsInt : res.Amount);
			break;
		default:
			JSONNode remain = Find(node, ack, "remain_amount");
			// For example, with 500 gold, add_amount 100 and no remain_amount, remain is null, -1
			// is passed, and gold becomes 600; remain_amount 650 sets it to 650 directly.
			int add = node["add_amount"] != null ? node["add_amount"].AsInt : res.Amount;
			Apply(res.ItemType, add, remain != null ? remain.AsInt : -1);
			SetShown(res, add);
			break;
		}
	}

	// 영웅: hero_* 값이 오면 그것으로, 아니면 item_* 값으로 새 영웅을 만든다.
	public void TakeHeroEx(JSONNode node)
	{
		ItemRes res = ResouceManager.instance.GetResItem(node["item_index"].AsInt);
		HeroInfo hero = new HeroInfo();
		// hero_seq wins over item_seq; the same fallback applies to ResID, which uses the item's
		// RefID or 0.
		hero.UID = node["hero_seq"] != null ? node["hero_seq"].Value : node["item_seq"].Value;
		hero.ResID = node["hero_index"] != null ? node["hero_index"].AsInt : (res != null ? res.RefID : 0);
		hero.Grade = node["grade"].AsFloat;
		// A missing level reads as 0 and is raised to 1.
		hero.Level = Mathf.Max(1, node["level"].AsFloat);
		hero.Enchant = node["enchant"].AsFloat;
		hero.Transcend = node["transcend"].AsFloat;
		hero.MakeTime = node["make_time"].Value;
		hero.Type = node["hero_type"] != null ? node["hero_type"].Value : HeroType(hero.ResID);
		hero.bIsNew = true;

		// The hero is also added to the hero book, and its UID replaces any hero remembered
		// before.
		Singleton<AccountInfo>.instance.AddHero(hero);
		Singleton<AccountInfo>.instance.AddHeroBookItem(hero.ResID);
		gainedHeroes = hero.UID;
	}

	public void TakeItem(JSONNode node)
	{
		ItemRes res = ResouceManager.instance.GetResItem(node["item_index"].AsInt);
		EquipmentInfo item = new EquipmentInfo();
		item.UID = node["item_seq"].Value;
		item.ResID = res != null ? res.RefID : node["item_index"].AsInt;
		// The slot is the numeric item type as text; the node's slot is used only when the item
		// resource is unknown.
		item.EquipSlot = (res != null ? (int)res.ItemType : node["slot"].AsInt).ToString();	// Weapon 0, Armor 1, Acces 2
		item.Grade = node["grade"].AsFloat;
		item.SetOptionList(node);
		item.bIsNew = true;

		Singleton<AccountInfo>.instance.AddEquipment(item);
		gainedEquipments = item.UID;
		// Tells OpenRewardMessageBox to look gainedEquipments up as equipment.
		IsEquipmentType = true;
	}

	public void TakeBadge(JSONNode node)
	{
		BadgeInfo badge = new BadgeInfo();
		badge.UID = node["item_seq"].Value;
		// Unlike equipment, the badge keeps item_index as its ResID.
		badge.ResID = node["item_index"].AsInt;
		badge.Grade = node["grade"].AsFloat;
		badge.SetEquipSlot(node["badge_type"].AsInt);
		badge.SetOptionList(node);
		badge.bIsNew = true;

		Singleton<AccountInfo>.instance.AddBadge(badge);
		// Shares gainedEquipments with equipment, so a badge received after a weapon replaces it
		// in the popup.
		gainedEquipments = badge.UID;
		IsEquipmentType = false;
	}

	// 재화 보상: 계정의 수량에 더한다.
	public void TakeNormal(ItemRes.EItemType type, int itemIndex, int addAmount)
	{
		// Passing -1 means the amount is always added, never replaced.
		Apply(type, addAmount, -1);
		ItemRes res = ResouceManager.instance.GetResItem(itemIndex);
		if (res != null)
			SetShown(res, addAmount);
	}

	// 받은 것을 영웅/아이템 획득 창으로 보여 준다.
	public void OpenRewardMessageBox()
	{
		if (!string.IsNullOrEmpty(gainedHeroes))
		{
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(gainedHeroes);
			if (hero != null)
				Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(hero);
		}
		if (!string.IsNullOrEmpty(gainedEquipments))
		{
			// IsEquipmentType picks the account list in which the remembered UID is searched.
			Itemable item = IsEquipmentType ? (Itemable)Singleton<AccountInfo>.instance.GetEquipment(gainedEquipments) : Singleton<AccountInfo>.instance.GetBadge(gainedEquipments);
			if (item != null)
				Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(item.GetResID()));
		}
		if (!string.IsNullOrEmpty(ItemName))
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(ItemName, iAddAmount.ToString(), IconName);

		// Each popup opens only if something was queued for it; the remembered fields are not
		// cleared here.
		if (Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData())
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.None, false);
		if (Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData())
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
	}

	void SetShown(ItemRes res, int amount)
	{
		ItemName = res.ItemName;
		IconName = res.ItemIconName;
		iAddAmount = amount;
	}

	static JSONNode Find(JSONNode node, JSONNode ack, string key)
	{
		// The node's own value wins; ack is used only when the node lacks the key, and the result
		// can still be null.
		if (node[key] != null || ack == null)
			return node[key];
		return ack[key];
	}

	// 재료/이벤트 영웅은 HeroInfo.Type 으로 구분한다 (0 일반, 1 재료, 2 이벤트, 3 이벤트 재료, 4 초월 재료).
	static string HeroType(int resID)
	{
		ResCreature res = ResouceManager.instance.GetRes(resID);
		// An unknown resource falls to None and so gives "0".
		switch (res != null ? res.CharType : ResCreature.eCharacterType.None)
		{
		case ResCreature.eCharacterType.Material:			return "1";
		case ResCreature.eCharacterType.EventCharacter:		return "2";
		case ResCreature.eCharacterType.EventMaterial:		return "3";
		case ResCreature.eCharacterType.TranscendMaterial:	return "4";
		default:											return "0";
		}
	}

	// 재화 수량: total 이 0 이상이면 서버가 알려 준 남은 수량, 아니면 지금 수량 + add.
	static void Apply(ItemRes.EItemType type, int add, int total)
	{
		Account a = Singleton<AccountInfo>.instance.Account;
		// Types not listed here leave the account unchanged.
		switch (type)
		{
		case ItemRes.EItemType.Heart:					a.Heart = Sum(a.Heart, add, total); break;
		case ItemRes.EItemType.Crystal:					a.Gem = Sum(a.Gem, add, total); break;
		case ItemRes.EItemType.Gold:					a.Gold = Sum(a.Gold, add, total); break;
		case ItemRes.EItemType.Key:						a.Key = Sum(a.Key, add, total); break;
		case ItemRes.EItemType.Hammer:					a.Hammer = Sum(a.Hammer, add, total); break;
		case ItemRes.EItemType.Runes:					a.Runes = Sum(a.Runes, add, total); break;
		case ItemRes.EItemType.GuildCoin:				a.GuildCoin = Sum(a.GuildCoin, add, total); break;
		case ItemRes.EItemType.DefStone:				a.defStone = Sum(a.defStone, add, total); break;
		case ItemRes.EItemType.MeleeStone:				a.meleeStone = Sum(a.meleeStone, add, total); break;
		case ItemRes.EItemType.RangedStone:				a.rangeStone = Sum(a.rangeStone, add, total); break;
		case ItemRes.EItemType.HealStone:				a.healStone = Sum(a.healStone, add, total); break;
		case ItemRes.EItemType.ExchangeTicket:			a.exchangeTicket = Sum(a.exchangeTicket, add, total); break;
		case ItemRes.EItemType.ChooseStone:				a.chooseTicket = Sum(a.chooseTicket, add, total); break;
		case ItemRes.EItemType.Magicpowder:				a.Relic_MagicMeal_Num = Sum(a.Relic_MagicMeal_Num, add, total); break;
		case ItemRes.EItemType.MessageboxAncientrelic:	a.Relic_Ancient_Num = Sum(a.Relic_Ancient_Num, add, total); break;
		case ItemRes.EItemType.RelicTicket:				a.Relic_TicketCount = Sum(a.Relic_TicketCount, add, total); break;
		case ItemRes.EItemType.CombinePoint:			a.CombinePoint = Sum(a.CombinePoint, add, total); break;
		case ItemRes.EItemType.MedicineAtk:				a.MedicineAtkCount = Sum((int)a.MedicineAtkCount, add, total); break;
		case ItemRes.EItemType.MedicineDef:				a.MedicineDefCount = Sum((int)a.MedicineDefCount, add, total); break;
		case ItemRes.EItemType.MedicineHp:				a.MedicineHPCount = Sum((int)a.MedicineHPCount, add, total); break;
		case ItemRes.EItemType.ExpUpSmallPotion:		a.SmallExpPotionCount = Sum((int)a.SmallExpPotionCount, add, total); break;
		case ItemRes.EItemType.ExpUpMiddlePotion:		a.MiddleExpPotionCount = Sum((int)a.MiddleExpPotionCount, add, total); break;
		case ItemRes.EItemType.ExpUpBigPotion:			a.BigExpPotionCount = Sum((int)a.BigExpPotionCount, add, total); break;
		case ItemRes.EItemType.Guildheart:				Singleton<AccountInfo>.instance.Guild.HeartCount = Sum(Singleton<AccountInfo>.instance.Guild.HeartCount, add, total); break;
		}
	}

	static int Sum(int current, int add, int total)
	{
		// A total of 0 or more overrides the sum: Sum(10, 5, -1) gives 15, and Sum(10, 5, 12)
		// gives 12.
		return total >= 0 ? total : current + add;
	}

	static string Sum(string current, int add, int total)
	{
		int value;
		// Unparsable text counts as 0, so "abc" with add 5 and total -1 gives "5".
		int.TryParse(current, out value);
		return Sum(value, add, total).ToString();
	}
}
