// Stands in for the game's server: equipment and badges (load, equip, sell, enchant, smelt, evolve, divide, combine).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterItems()
		{
			On(r => new JObject { ["item_list"] = new JArray(Arr("items").Select(i => new JObject { ["item_seq"] = i["item_seq"] })) }, 143);
			On(r => new JObject { ["load_item_inventory"] = new JArray(r.Seq("item").Select(Item).Where(i => i != null)) }, 144);
			On(r => new JObject { ["badge_list"] = new JArray(Arr("badges").Select(b => new JObject { ["badge_index"] = b["badge_index"] })) }, 168);
			On(r => new JObject { ["badge_list"] = new JArray(r.Seq("index").Select(Badge).Where(b => b != null)) }, 169);
			On(ItemSell, 22);
			On(BadgeSell, 173);
			On(r => Equip(r, true), 23);
			On(r => Equip(r, false), 24);
			On(r => EquipBadge(r, true), 171);
			On(r => EquipBadge(r, false), 172);
			On(ItemEnchant, 20);
			On(ItemEvolution, 21);
			On(ItemSmelt, 137);
			On(BadgeSmelt, 170);
			On(SmeltRevert, 138);
			On(ItemTranscend, 202);
			On(ItemDivide, 251);
			On(BadgeCombine, 232);
		}

		JObject ItemSell(Req r)
		{
			var i = Item(r.S("item_seq"));
			if (i == null || (int)i["is_equip"] != 0)
				return new JObject { ["result"] = 1 };
			i.Remove();
			return new JObject { ["gold"] = Add("gold", 100 * ((int)i["grade"] + (int)i["enchant"])), ["remove_item_seq"] = i["item_seq"] };
		}

		JObject BadgeSell(Req r)
		{
			var b = Badge(r.S("badge_index"));
			if (b == null || (int)b["is_equip"] != 0)
				return new JObject { ["result"] = 1 };
			b.Remove();
			return new JObject { ["updated_gold"] = Add("gold", 300 * (int)b["grade"]), ["sell_badge_index"] = b["badge_index"] };
		}

		// An equipped item is on its hero, in the slot of its kind (the hero's former item there comes off).
		JObject Equip(Req r, bool on)
		{
			var h = Hero(r.S("hero_seq"));
			var i = Item(r.S("item_seq"));
			if (h == null || i == null)
				return new JObject { ["result"] = 1 };
			string part = new[] { "weapon", "armor", "accessory" }[Math.Clamp((int)i["slot"], 0, 2)] + "_seq";
			var old = Item((string)h[part]);
			if (old != null)
			{
				old["is_equip"] = 0;
				old["hero_seq"] = "";
			}
			if (on)
			{
				var owner = Hero((string)i["hero_seq"]);
				if (owner != null)
					owner[part] = "";
				h[part] = i["item_seq"];
				i["hero_seq"] = h["hero_seq"];
				i["is_equip"] = 1;
			}
			else
				h[part] = "";
			return new JObject { ["hero_seq"] = h["hero_seq"], ["weapon_seq"] = h["weapon_seq"], ["armor_seq"] = h["armor_seq"], ["accessory_seq"] = h["accessory_seq"] };
		}

		JObject EquipBadge(Req r, bool on)
		{
			var h = Hero(r.S("hero_seq"));
			var b = Badge(r.S("badge_index"));
			if (h == null || b == null)
				return new JObject { ["result"] = 1 };
			if (on)
				foreach (var o in Arr("badges").Where(o => (string)o["hero_seq"] == (string)h["hero_seq"] && (int)o["badge_type"] == (int)b["badge_type"]))
				{
					o["hero_seq"] = "";
					o["is_equip"] = 0;
				}
			b["hero_seq"] = on ? h["hero_seq"] : "";
			b["is_equip"] = on ? 1 : 0;
			return new JObject { ["hero_seq"] = h["hero_seq"], [on ? "equip_badge_index" : "unequip_badge_index"] = b["badge_index"] };
		}

		// The plainest outcome: every enchant succeeds, one step a material.
		JObject ItemEnchant(Req r)
		{
			var i = Item(r.S("item_seq"));
			if (i == null)
				return new JObject { ["result"] = 1 };
			var m = Item(r.S("material_seq"));
			m?.Remove();
			i["enchant"] = (int)i["enchant"] + 1;
			i["reinforce_count"] = (int)i["reinforce_count"] + 1;
			return new JObject
			{
				["is_success"] = "true", ["user_gold"] = Add("gold", -100), ["delete_item_seq"] = m?["item_seq"] ?? "",
				["item_enchant"] = i["enchant"].ToString(), ["item_enchant_point"] = i["enchant_point"], ["item_reinforce_count"] = i["reinforce_count"],
			};
		}

		// Evolution: the item is replaced by one of the same kind a grade higher.
		JObject ItemEvolution(Req r)
		{
			var i = Item(r.S("item_seq"));
			if (i == null || Get("crystal") < 10)
				return new JObject { ["result"] = 1 };
			i.Remove();
			var n = NewItem((int)i["item_index"], (int)i["grade"] + 1);
			var ack = (JObject)n.DeepClone();
			ack["user_crystal"] = Add("crystal", -10);
			return ack;
		}

		// A smelt's hammers, a value of the game's tables as the client reads it (no row: 0).
		static int SmeltCost(JToken row, string column, string key) => int.TryParse(Decrypt((string)row?[column], key), out int n) ? n : 0;

		// Smelting raises both stats of an item by one, for the hammers of its grade (ResItemSmeltInfo) (the former stats are kept for a revert).
		JObject ItemSmelt(Req r)
		{
			var i = Item(r.S("item_seq"));
			int cost = i == null ? 0 : SmeltCost(Table("ResItemSmeltInfo").FirstOrDefault(t => (string)t["grade"] == i["grade"].ToString()), "encryptedEquipmentCost", "gfkew2$");
			if (i == null || Get("hammer") < cost)
				return new JObject { ["result"] = 1 };
			i["last_stat1"] = i["stat1"];
			i["last_stat2"] = i["stat2"];
			i["stat1"] = (float.Parse((string)i["stat1"]) + 1).ToString();
			i["stat2"] = (float.Parse((string)i["stat2"]) + 1).ToString();
			return new JObject { ["hammer"] = Add("hammer", -cost), ["stat1"] = i["stat1"], ["stat2"] = i["stat2"] };
		}

		// Reverting gives the item back the stats it had before its last smelting.
		JObject SmeltRevert(Req r)
		{
			var i = Item(r.S("item_seq"));
			if (i == null)
				return new JObject { ["result"] = 739 };
			i["stat1"] = i["last_stat1"] ?? i["stat1"];
			i["stat2"] = i["last_stat2"] ?? i["stat2"];
			return new JObject { ["stat1_value"] = i["stat1"], ["stat2_value"] = i["stat2"] };
		}

		// A badge's smelt takes the hammers of its kind (BadgeRes).
		JObject BadgeSmelt(Req r)
		{
			var b = Badge(r.S("badge_index"));
			int cost = b == null ? 0 : SmeltCost(Table("BadgeRes").FirstOrDefault(t => (string)t["index"] == b["item_index"].ToString()), "encryptedBadgeSmeltCost", "fsdfdsfdsf");
			if (b == null || Get("hammer") < cost)
				return new JObject { ["result"] = 1 };
			b["stat1"] = (float.Parse((string)b["stat1"] ?? "0") + 1).ToString();
			b["stat_type1"] = (int?)b["stat_type1"] ?? 1;
			var info = (JObject)b.DeepClone();
			info["updated_hammer_count"] = Add("hammer", -cost);
			return new JObject { ["badge_info"] = info };
		}

		JObject ItemTranscend(Req r)
		{
			var i = Item(r.S("item_seq"));
			if (i == null)
				return new JObject { ["result"] = 1 };
			if (Get("rune") < 10)
				return new JObject { ["result"] = 1366 };	// too few runes
			i["transcend_value"] = (int)i["transcend_value"] + 1;
			i["stat3"] = "5";
			i["stat_type3"] = 1;
			return new JObject { ["item_info"] = i, ["payment"] = new JObject { ["remain_amount"] = Add("rune", -10) } };
		}

		// Dividing unequipped items: a transcended one gives back its runes (10 a transcend step, as ItemTranscend takes them),
		// another as many hammers as the client's ResItemSmeltInfo gives its grade (a grade's smelt cost: the grade).
		JObject ItemDivide(Req r)
		{
			var used = r.Seq("item_seq").Select(Item).Where(i => i != null && (int)i["is_equip"] == 0).ToList();
			if (used.Count == 0)
				return new JObject { ["result"] = 1 };
			used.ForEach(i => i.Remove());
			int runes = used.Sum(i => 10 * (int)i["transcend_value"]);
			int hammers = used.Where(i => (int)i["transcend_value"] == 0).Sum(i => (int)i["grade"]);
			return new JObject
			{
				["remove_item_seq"] = new JArray(used.Select(i => i["item_seq"])), ["acquire_hammer"] = hammers, ["acquire_rune"] = runes,
				["hammer"] = Add("hammer", hammers), ["rune"] = Add("rune", runes),
			};
		}

		// Combining badges gives one badge a grade above the first material's.
		JObject BadgeCombine(Req r)
		{
			var used = r.Seq("badge_seq_", 1, 6).Select(Badge).Where(b => b != null).ToList();
			if (used.Count == 0)
				return new JObject { ["result"] = 1 };
			used.ForEach(b => b.Remove());
			var n = NewBadge((int)used[0]["item_index"], (int)used[0]["grade"] + 1);
			return new JObject { ["reward_badge"] = n, ["select_badge_seq"] = used[0]["badge_index"], ["gold"] = Add("gold", -1000) };
		}
	}
}
