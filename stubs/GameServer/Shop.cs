// Stands in for the game's server: the shop (rows from seed.json), buying, and the treasure shop.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterShop()
		{
			On(r => new JObject { ["product_list"] = new JArray(Arr("shop").Where(p => r.S("category") == "" || (string)p["category"] == r.S("category"))),
				["free_shop_cooltime"] = new JArray(), ["lottery_reward_hero"] = 0, ["lottery_reward_item"] = 0 }, 78);
			On(ShopBuy, 77);
			On(PurchaseCrystal, 95);
			On(r => new JObject { ["server_time"] = Now, ["item_index_pay_charge_fee"] = 2, ["items"] = Arr("treasure_shop") }, 197);
			On(TreasureShop, 192);
		}

		// consume_type: ResShop.ECashType order; 0 crystal (Jewel), 1 gold, 2 heart, others free here.
		JObject ShopBuy(Req r)
		{
			var p = Find(Arr("shop"), "product_index", r.S("product_index"));
			if (p == null || (int)p["consume_type"] == 3)
				return new JObject { ["result"] = 896 };
			// Renames (buy_type 7, 8): not to a kept player's name (1107) or another guild's (1108); the guild's only by its master (1105).
			int type = (int)p["buy_type"];
			if (type == 7 && NickTaken(r.S("nickname")))
				return new JObject { ["result"] = 1107 };
			if (type == 8 && (int?)Find(Members(), "user_seq", Uid)?["membergrade"] != 0)
				return new JObject { ["result"] = 1105 };
			if (type == 8 && Arr("other_guilds").Any(g => (string)g["guildname"] == r.S("guildname")))
				return new JObject { ["result"] = 1108 };
			string cost = (string)p["cost"];
			int price = (int)p["price"];
			if (cost != null && Get(cost) < price)
				return new JObject { ["result"] = 1 };
			if (cost != null)
				Add(cost, -price);
			int res = (int)p["item_index"];
			var ack = new JObject { ["type"] = p["buy_type"] };
			var got = Grant(res, (int?)p["amount"] ?? 1);
			switch (type)
			{
			case 0:
				ack["insert_info"] = new JArray(Hero((string)got["item_seq"]));
				break;
			case 1:
				ack["insert_info"] = new JArray(Item((string)got["item_seq"]) ?? NewItem(201));
				break;
			case 23:
				ack["insert_info"] = new JArray(Badge((string)got["item_seq"]));
				break;
			case 14:
				ack["insert_info"] = new JObject { ["hammer"] = Get("hammer") };
				break;
			case 3:
				var buff = new JObject { ["slot"] = 0, ["buff_index"] = 1, ["consumetype"] = 2, ["count"] = 1, ["expire"] = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") };
				Arr("buffs").Clear();
				Arr("buffs").Add(buff);
				ack["insert_info"] = buff;
				break;
			case 9:
				Obj("guild")["guildheart"] = (int)Obj("guild")["guildheart"] + 10;
				ack["insert_info"] = new JObject { ["add_guild_heart"] = 10 };
				break;
			case 7:
				Acc["nickname"] = r.S("nickname");
				ack["insert_info"] = new JObject { ["change_user_name"] = r.S("nickname") };
				break;
			case 8:
				Obj("guild")["guildname"] = r.S("guildname");
				ack["insert_info"] = new JObject { ["change_guild_name"] = r.S("guildname") };
				break;
			case 24:
				// Costume items 6xx are the costume creatures 11xx (ItemRes RefID).
				var c = new JObject { ["etc_item_seq"] = NewSeq(), ["etc_item_index"] = res + 500 };
				Arr("costumes").Add(c);
				ack["insert_info"] = new JObject { ["item_seq"] = c["etc_item_seq"], ["item_index"] = c["etc_item_index"] };
				break;
			default:
				ack["insert_info"] = new JObject();
				break;
			}
			ack["gold"] = Get("gold");
			ack["heart"] = Get("heart");
			ack["crystal"] = Get("crystal");
			ack["magic_powder"] = Get("relic_explore_magic_meal_count");
			ack["gauge"] = 0;
			ack["honor_point"] = Get("honor_point");
			return ack;
		}

		// A store receipt for a crystal product (product_id): its crystals and bonus are credited once the store says paid;
		// a monthly card (buy_type 19) adds 30 days to the card's end, which the daily check reports.
		JObject PurchaseCrystal(Req r)
		{
			var p = Find(Arr("shop"), "product_id", r.S("productid"));
			if (p == null || r.S("receipt") == "")
				return new JObject { ["result"] = 896 };
			Add("crystal", (int)p["amount"] + (int)p["add_crystal"]);
			if ((int)p["buy_type"] == 19)
			{
				DateTime.TryParse((string)Acc["monthly_card_end"], out DateTime end);
				Acc["monthly_card_end"] = (end > DateTime.Now ? end : DateTime.Now).AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
			}
			Acc["first_buy_cash"] = 1;
			return new JObject { ["crystal"] = Get("crystal") };
		}

		// Weekly dungeon types 4 summon (stones by class: defence, melee, ranged, heal; 10/30/60 for grade 4/5/6), 5 summon again
		// with the same mix (50/100/200 crystals), 6 keep the summoned hero, 7 exchange stones (a ticket per stone given, a choose ticket per stone taken).
		static readonly string[] Stones = { "defence", "melee", "ranged", "heal" };
		readonly Random rng = new Random();

		// A hero of a class drawn with the stones' shares (1001 defence, 1002 melee, 1003 ranged, 1004 heal).
		int PickByMix(int[] n)
		{
			int pick = rng.Next(n.Sum()), cls = 0;
			while (pick >= n[cls])
				pick -= n[cls++];
			return 1001 + cls;
		}

		JObject SummonStone(Req r, JObject o)
		{
			var summon = Obj("summon");
			int type = r.I("type");
			if (type == 4)
			{
				int grade = r.I("recallgrade");
				int[] n = Stones.Select(k => r.I(k + "_count")).ToArray();
				if (grade < 4 || grade > 6 || n.Sum() != new[] { 10, 30, 60 }[grade - 4] || n.Where((c, i) => c < 0 || c > Get(Stones[i] + "_stone")).Any())
					return new JObject { ["result"] = 1132 };
				for (int i = 0; i < 4; i++)
					Add(Stones[i] + "_stone", -n[i]);
				summon["mix"] = new JArray(n);
				summon["hero_index"] = PickByMix(n);
				summon["grade"] = grade;
			}
			else if (summon["hero_index"] == null && type != 7)
				return new JObject { ["result"] = 1134 };
			else if (type == 5)
			{
				int gem = new[] { 50, 100, 200 }[(int)summon["grade"] - 4];
				if (Get("crystal") < gem)
					return new JObject { ["result"] = 1150 };
				Add("crystal", -gem);
				summon["hero_index"] = PickByMix(summon["mix"].Select(c => (int)c).ToArray());
			}
			else if (type == 6)
			{
				o["hero_info"] = NewHero((int)summon["hero_index"], (int)summon["grade"]);
				State["summon"] = new JObject();
			}
			else if (type == 7)
			{
				int[] del = Stones.Select(k => r.I("del_" + k + "_count")).ToArray(), add = Stones.Select(k => r.I("add_" + k + "_count")).ToArray();
				if (del.Sum() > Get("exchange_ticket"))
					return new JObject { ["result"] = 1158 };
				if (del.Where((c, i) => c > Get(Stones[i] + "_stone")).Any())
					return new JObject { ["result"] = 1159 };
				if (add.Sum() > del.Sum() + Get("choose_ticket"))
					return new JObject { ["result"] = 1160 };
				for (int i = 0; i < 4; i++)
					Add(Stones[i] + "_stone", add[i] - del[i]);
				Add("exchange_ticket", -del.Sum());
				Add("choose_ticket", del.Sum() - add.Sum());
			}
			foreach (var k in new[] { "defence_stone", "melee_stone", "ranged_stone", "heal_stone", "exchange_ticket", "choose_ticket" })
				o[k] = Get(k);
			o["crystal"] = Get("crystal");
			o["hero_index"] = summon["hero_index"];
			o["hero_grade"] = summon["grade"];
			return o;
		}

		// type 1 the list, 2 a refresh (5 crystals, all slots on sale again), 3 buy a slot with crystals (1334 bought, 1333 too few).
		JObject TreasureShop(Req r)
		{
			var ack = new JObject { ["server_time"] = Now, ["item_index_pay_charge_fee"] = 2 };
			if (r.I("type") == 3)
			{
				var row = Arr("treasure_shop").FirstOrDefault(t => (string)t["slot_index"] == r.S("slot_index"));
				if (row == null || (string)row["product_index"] != r.S("product_index"))
					return new JObject { ["result"] = 1332 };
				if ((string)row["payment_date"] != "")
					return new JObject { ["result"] = 1334 };
				if (Get("crystal") < (int)row["price"])
					return new JObject { ["result"] = 1333 };
				ack["money"] = new JObject { ["consume_type"] = 0, ["before_amount"] = Get("crystal"), ["remain_amount"] = Add("crystal", -(int)row["price"]) };
				row["payment_date"] = Now;
				ack["payment_item"] = row.DeepClone();
				ack["add_items"] = new JArray(Grant((int)row["item_index"]));
				return ack;
			}
			if (r.I("type") == 2)
			{
				if (Get("crystal") < 5)
					return new JObject { ["result"] = 1333 };
				ack["refresh_money"] = new JObject { ["consume_type"] = 0, ["before_amount"] = Get("crystal"), ["remain_amount"] = Add("crystal", -5) };
				foreach (var t in Arr("treasure_shop"))
					t["payment_date"] = "";
			}
			ack["items"] = Arr("treasure_shop");
			return ack;
		}
	}
}
