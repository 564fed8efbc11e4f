// Stands in for the game's server: sign-in, the account's load, settings, mail, quests and events.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterAccount()
		{
			On(r => new JObject { ["auth_seq"] = (string)(Acc["auth_seq"] = r.S("auth_seq") != "" ? r.S("auth_seq") : "guest-" + Guid.NewGuid().ToString("N")) }, 231);
			On(r => new JObject
			{
				["server_list"] = new JArray(new JObject
				{
					["server_index"] = 1, ["db_index"] = 1, ["server_name"] = "Local",
					["server_url"] = "http://127.0.0.1:" + Port + "/", ["chatserver_url"] = "127.0.0.1:" + ChatPort, ["iscreate"] = (int)Acc["created"],
				}),
				["push_name"] = "", ["push_hub"] = "", ["push_tag"] = "",
			}, 84);
			// 160 is both NicknameAuto (reads name) and SyncServerTime (reads time).
			On(r => new JObject { ["name"] = "Guest" + Uid, ["time"] = Now }, 160);
			On(AccountAuth, 230);
			On(StartLoadInfo, 9);
			On(r => ValueState(new JObject()), 120);
			On(r => new JObject { ["need_update"] = 0 }, 233);
			On(DailyCheck, 236);
			On(TutorialUpdate, 43);
			// A guild's master cannot leave (727).
			On(r => { if (InGuild && Members().Any(m => (string)m["user_seq"] == Uid && (int)m["membergrade"] == 0)) return new JObject { ["result"] = 727 }; Acc["account_state"] = 1; return null; }, 96);
			On(r => { Acc["account_state"] = 0; return null; }, 97);
			// Block (flag 1: a day, 2: a week, 3: for good): the next sign-in finds the account in prison.
			On(r => { Acc["black_list"] = r.I("flag") == 3 ? 1 : 0; Acc["prison_end_time"] = DateTime.Now.AddDays(r.I("flag") == 1 ? 1 : 7).ToString("yyyy-MM-dd HH:mm:ss"); return null; }, 101);
			On(r => new JObject { ["crystal"] = Get("crystal") }, 199, 2003, 5006, 128);
			// updated_megaphone_count: a VIP's daily megaphones, none at VIP level 0.
			On(r => new JObject { ["message_new_value"] = Arr("mail").Count, ["updated_megaphone_count"] = 0, ["b_guildwar_request"] = 0 }, 114);
			// The megaphones left sit in slot 3 as a count buff (ResGlobalBuff 5).
			On(r => new JObject { ["load_userbuff"] = Get("megaphone") <= 0 ? Arr("buffs") : new JArray(Arr("buffs").Append(new JObject { ["slot"] = 3, ["buff_index"] = 5, ["consumetype"] = 1, ["count"] = Get("megaphone"), ["expire"] = "" })) }, 75);
			On(r => new JObject { ["growthplan"] = 0, ["live"] = new JObject { ["add_cry_stal_event"] = 0, ["charge_event"] = 0, ["user_point"] = 0, ["recv"] = 0 }, ["charge_info"] = new JArray() }, 220);
			// 165 is both EventCashPlan (recv_index) and ImmortalWarrior_SkillTransfer (sends base_hero_seq).
			On(r => r.S("base_hero_seq") != "" ? SkillTransfer(r) : new JObject { ["recv_index"] = 0 }, 165);
			On(r => Get("megaphone") <= 0 ? new JObject { ["result"] = 1 } : Done(() => Add("megaphone", -1)), 85);
			// The review gift, once an account (788: taken already): crystals to the mailbox.
			On(r => (int?)Acc["review_gift"] == 1 ? new JObject { ["result"] = 788 } : Done(() => { Acc["review_gift"] = 1; Mail(7, 1, "Review", 2, 10); }), 108);
			On(r => null, 119, 249, 198, 129, 135, 2001, 250, 87);
			// A story quest's reward, once it is complete: to the mailbox (ResMessage 7/3; ResStoryQuest's reward, 5 crystals).
			On(r =>
			{
				var q = Arr("story_quests").OfType<JObject>().FirstOrDefault(x => (int)x["quest_index"] == r.I("quest_index"));
				if (q == null || (int)q["complate"] != 1) return new JObject { ["result"] = 1344 };
				if ((int)q["reward"] == 1) return new JObject { ["result"] = 1345 };
				q["reward"] = 1;
				return Mail(7, 3, "Quest", 2, 5);
			}, 193);
			On(r =>
			{
				if (r.S("coupon_seq") == "") return new JObject { ["result"] = 1613 };
				if (Arr("used_coupons").Any(c => (string)c == r.S("coupon_seq"))) return new JObject { ["result"] = 1615 };
				Arr("used_coupons").Add(r.S("coupon_seq"));
				return Mail(7, 2, "Coupon", 1, 1000);
			}, 235);
			On(r => new JObject { ["quest_list"] = Arr("quests") }, 248);
			On(r => new JObject { ["storyquest"] = Arr("story_quests") }, 195);
			// A chat story quest done: type 0 normal, 1 guild, 2 whisper chat (quest_action 32, 36, 39).
			On(r => new JObject { ["user_story_quest"] = new JArray(Arr("story_quests").Where(q => (int)q["quest_action"] == new[] { 32, 36, 39 }[Math.Clamp(r.I("type"), 0, 2)] && (int)q["complate"] == 0)
				.Select(q => { q["complate"] = 1; q["qualification"] = (int)q["qualification"] + 1; return q; }).ToList()) }, 194);
			// A newbie reward taken: ResNewbieReward's row complete (1 the first) gives its item, as many as ItemRes names; one taken already: 1148.
			// start 1 only starts the client's timer.
			On(r =>
			{
				if (r.I("start") == 1)
					return null;
				if (r.I("complete") <= Get("levelup_reward"))
					return new JObject { ["result"] = 1148 };
				var row = Table("ResNewbieReward").ElementAtOrDefault(r.I("complete") - 1);
				if (row == null)
					return new JObject { ["result"] = 1 };
				Acc["levelup_reward"] = r.I("complete");
				return new JObject { ["insert_items"] = new JArray(Grant((int)row["ItemIndex"], ItemAmount((int)row["ItemIndex"]))) };
			}, 166);
			On(InventoryExpand, 189);
			foreach (JObject m in Arr("mail"))
				m["recv_time"] ??= Kept;
			On(r => new JObject { ["message_list"] = Arr("mail") }, 70);
			On(MessageTake, 71);
			On(MessageTakeAll, 76);
			On(r => new JObject { ["account_invite_count"] = 0, ["invite_count"] = 0, ["invite_list"] = new JObject() }, 93);
			On(r => new JObject { ["account_invite_count"] = 0, ["invite_count"] = 1, ["game_key"] = Get("game_key") }, 94);
			On(r => new JObject { ["event_id"] = "1", ["start_date"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), ["end_date"] = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"), ["state"] = 1, ["value"] = 0, ["max_count"] = 3 }, 180);
		}

		JObject AccountAuth(Req r)
		{
			string nick = r.S("nickname");
			if (nick != "")
			{
				if (nick.Length < 2)
					return new JObject { ["result"] = 1603 };
				if (nick.Any(c => !char.IsLetterOrDigit(c)))
					return new JObject { ["result"] = 1604 };
				if (NickTaken(nick))
					return new JObject { ["result"] = 1601 };
				Acc["nickname"] = nick;
				Acc["created"] = 1;
			}
			return new JObject
			{
				["user_seq"] = Uid, ["nickname"] = Acc["nickname"], ["time"] = Now,
				["account_state"] = Get("account_state"), ["black_list"] = Get("black_list"), ["prison_end_time"] = (string)Acc["prison_end_time"] ?? "",
			};
		}

		// Fixed play settings (ValueState, also inside StartLoadInfo's user_info).
		static JObject ValueState(JObject o)
		{
			o["client_ver"] = "1.2"; o["boss_defence_gold"] = 100; o["battle_hero_melee_rate"] = 50; o["battle_hero_range_rate"] = 50;
			o["melee_changed_seconds"] = 10; o["range_changed_seconds"] = 10; o["arena_melee_rate"] = 50; o["arena_range_rate"] = 50;
			o["arena_melee_changed_seconds"] = 10; o["arena_range_changed_seconds"] = 10; o["reinforce_daily"] = 0;
			o["mindmg_multiply"] = "0.5"; o["lv_10_maxdmg"] = "100000"; o["lv_20_maxdmg"] = "1000000"; o["lv_33_maxdmg"] = "10000000";
			o["cri_thing_multiply"] = "10"; o["speed_hack_multiply"] = "3"; o["auto_restart_level"] = 5;
			foreach (var k in new[] { "atk", "def", "hp", "max_hp", "atk_speed", "cri_damage", "cri_rate", "dodge", "level", "Enchant" })
				o["hack_unit_" + k] = "1000000";
			return o;
		}

		// The dominion war's day of the week (seed.json "dominion_week", 0 Sunday ... 6 Saturday; none: every day is its day), all day long.
		string DominionWeek => (string)State["dominion_week"] ?? ((int)DateTime.Now.DayOfWeek).ToString();

		JObject StartLoadInfo(Req r)
		{
			var u = ValueState((JObject)Acc.DeepClone());
			foreach (var k in new[] { "domination_apply", "domination_battle" })
			{
				u[k + "_start_time"] = "00:00:00"; u[k + "_end_time"] = "23:59:59"; u[k + "_week"] = DominionWeek;
			}
			// The guild war's week: today is its battle day (request and matching are over, the keeping starts at midnight).
			foreach (var (k, from, to) in new[] { ("request", "00:00:00", "00:00:00"), ("matching", "00:00:00", "00:00:00"), ("battle", "00:00:00", "23:59:59"), ("keep", "23:59:59", "23:59:59") })
			{
				u["guild_war_" + k + "_time_start"] = from; u["guild_war_" + k + "_time_end"] = to;
				u["guild_war_" + k + "_week_start"] = u["guild_war_" + k + "_week_end"] = (int)DateTime.Now.DayOfWeek;
			}
			u["key_time"] = 0;
			u["free_shop_cooltime"] = new JArray();
			var g = Obj("guild");
			bool inGuild = (string)Acc["guild_seq"] != "";
			return new JObject
			{
				["user_info"] = u,
				["hero_deck_info"] = new JObject { ["load_hero_deck"] = Arr("deck") },
				["rankinfo"] = Arr("map_exp"),
				["guild"] = new JObject
				{
					["guild_info"] = inGuild ? new JArray(GuildInfo(g)) : new JArray(),
					["enter_guild"] = inGuild ? new JArray(g["members"].Select(m => new JObject { ["user_seq"] = m["user_seq"], ["memberaccountid"] = m["user_seq"] })) : new JArray(),
				},
				["picktorialbook"] = new JObject { ["load_pictorialbook"] = Arr("book") },
				["notice_event"] = new JObject { ["url_event_list"] = Arr("promotions"), ["notice_list"] = Arr("notices") },
			};
		}

		JObject DailyCheck(Req r)
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			int day = 0;
			if ((string)Acc["daily_check_date"] != today)
			{
				Acc["daily_check_date"] = today;
				day = (int)Add("daily_check_total", 1);
				Mail(11, 1, "Attendance", 2, ItemAmount(2));	// ResMessage 11/1: crystals
			}
			return new JObject { ["day_count"] = day, ["total_day_count"] = Get("daily_check_total"), ["monthly_card_end"] = (string)Acc["monthly_card_end"] ?? "" };
		}

		JObject TutorialUpdate(Req r)
		{
			Acc["tutorial_step"] = r.S("step");
			Acc["tutorial_re_step"] = r.I("step2");
			var rewards = new JArray();
			// What the tutorial gives, as the title counts it when it resumes (TitleController.Initializing): the hero chosen at its start,
			// a third after the tutorial battle (JoinParty), a fourth after each story battle (HeroEnchant, JoinParty2: the enchant uses one up),
			// an item to equip after the mail (ItemEquipEnchant) and a fifth hero at its end, each a hero it has not (a party takes one of a kind).
			// The client takes them from reward_info (ItemRes.EItemType).
			int heroes = r.I("step") switch { 2 => 1, 3 => 3, 5 => 4, 7 => 4, 11 => 5, _ => 0 };
			while (Arr("heroes").Count < heroes)
			{
				var h = NewHero(Enumerable.Range(1001, 5).FirstOrDefault(i => !Arr("heroes").Any(x => (int)x["hero_index"] == i)));
				rewards.Add(new JObject { ["type"] = 3, ["hero_seq"] = h["hero_seq"], ["hero_index"] = h["hero_index"], ["hero_type"] = "0",
					["transcend"] = 0, ["level"] = 1, ["grade"] = h["grade"], ["enchant"] = 0, ["make_time"] = h["make_time"] });
			}
			if (r.I("step") == 9 && !Arr("items").Any())
				rewards.Add(new JObject(NewItem(201)) { ["type"] = 0 });
			return new JObject { ["reward_info"] = rewards };
		}

		JObject InventoryExpand(Req r)
		{
			if (r.I("request_type") == 0)
				return new JObject { ["required_crystal"] = 10 };
			string key = r.I("inventory_type") switch { 0 => "hero_ext_inventory_count", 1 => "item_ext_inventory_count", _ => "badge_ext_inventory_count" };
			if (Get("crystal") < 10)
				return new JObject { ["result"] = 1 };
			Add("crystal", -10);
			return new JObject { ["updated_inventory_type"] = r.I("inventory_type"), ["updated_inventory_count"] = Add(key, 5), ["updated_crystal"] = Get("crystal") };
		}

		// A mail is kept 7 days: recv_time is the end of its keeping, which the mailbox counts down (the seed's mails arrive as the server starts).
		string Kept => DateTime.Parse(Now).AddDays(7).ToString("yyyy-MM-dd HH:mm:ss");

		// Puts a present in the mailbox (ResMessage category, as ResMessage.ECategory names it, and type; item_index of ItemRes with amount in message_body).
		JObject Mail(int category, int type, string sender, int itemIndex, int amount)
		{
			Arr("mail").Add(new JObject { ["id"] = NewSeq(), ["category"] = category, ["sender"] = sender, ["message_type"] = type,
				["message_body"] = amount.ToString(), ["item_index"] = itemIndex, ["amount"] = amount, ["recv_time"] = Kept });
			return null;
		}

		JObject MessageTake(Req r)
		{
			var m = Find(Arr("mail"), "id", r.S("message_id"));
			if (m == null)
				return new JObject { ["result"] = 1 };
			m.Remove();
			var got = Grant((int)m["item_index"], (int?)m["amount"] ?? 1);
			got["type"] = m["item_index"];
			return new JObject { ["reward_info"] = got };
		}

		// all_type 1: the hearts; 2: the other currencies.
		JObject MessageTakeAll(Req r)
		{
			var sum = new JObject { ["crystal_amount"] = 0, ["heart_amount"] = 0, ["key_amount"] = 0, ["gold_amount"] = 0, ["anc_amount"] = 0, ["magic_amount"] = 0 };
			foreach (var m in Arr("mail").OfType<JObject>().ToList())
			{
				string key = (int)m["item_index"] switch { 1 => "gold_amount", 2 => "crystal_amount", 3 => "heart_amount", 4 => "key_amount", 6 => "magic_amount", _ => null };
				if (key == null || (key == "heart_amount") != (r.S("all_type") == "1"))
					continue;
				m.Remove();
				Grant((int)m["item_index"], (int)m["amount"]);
				sum[key] = (int)sum[key] + (int)m["amount"];
			}
			return new JObject { ["reward_info"] = sum };
		}
	}
}
