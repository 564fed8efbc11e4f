// Stands in for the game's server: the battle modes (story, hero battle, arena, boss defence, towers, relics, dungeons...), their records (seed.json "records") and rankings.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		static readonly int[] AreaGold = { 10, 20, 50 }, AreaExp = { 10, 15, 25 };

		void RegisterModes()
		{
			On(StoryStart, 2);
			On(StoryEnd, 3);
			On(r => Record("arena"), 132, 196);
			On(r => MatchStart(r), 50, 63, 133);
			On(r => End(new JObject { ["arena_point"] = RecordAdd("hero_battle", "point", r.I("b_is_win") == 1 ? 10 : 0) }, r.I("b_is_win") == 1), 48);
			On(ArenaEnd, 134);
			On(r => HeroBattleEnter(r.S("packet_type")), 49, 57, 72);
			On(r => Start(new JObject { ["defence_count"] = RecordAdd("boss_defence", "count", 1), ["map_index"] = 1003, ["boss_hp"] = Rec("boss_defence")["boss_hp"], ["after_crystal"] = Get("crystal") }), 58, 162);
			On(r => End(new JObject { ["gold"] = Add("gold", r.I("gold")), ["defence_point"] = RecordAdd("boss_defence", "point", r.I("point")), ["recv_item"] = new JArray(), ["is_clear"] = "1", ["hp"] = Rec("boss_defence")["boss_hp"] }, true), 59);
			On(r => Start(new JObject { ["defence_count"] = 1, ["guild_heart"] = Obj("guild")["guildheart"], ["map_index"] = 1004, ["member_heros"] = new JArray(),
				["guild_tower_boss_hp"] = 100000, ["guild_tower_boss_max_hp"] = 100000 }), 73);
			On(Dominion, 161);
			On(r => new JObject { ["user_stage"] = Get("infinite_tower"), ["kakao_stage"] = new JArray(), ["friend_stage"] = new JArray(), ["guild_stage"] = new JArray() }, 79);
			On(r => Start(new JObject { ["game_key"] = Get("game_key") }), 80);
			On(r => End(new JObject { ["infinite_tower_stage"] = r.I("end_type") > 0 ? Acc["infinite_tower"] = Math.Max(Get("infinite_tower"), r.I("map_index") + 1) : Acc["infinite_tower"] }, r.I("end_type") > 0), 81);
			On(r => new JObject { ["item_index_pay_charge_fee"] = 2, ["skill_pay_type"] = 0, ["pay_count"] = 10, ["count"] = Get("relic_ticket"), ["key_time"] = 0 }, 121);
			On(r => new JObject { ["friend_hero_list"] = new JArray(), ["target_buff_info"] = new JArray() }, 122);
			On(r => Get("relic_ticket") <= 0 ? new JObject { ["result"] = 1 } : new JObject { ["count"] = Add("relic_ticket", -1), ["time"] = Now }, 123);
			On(AntiqueEnd, 124);
			On(WeeklyDungeon, 152);
			On(TimeAttack, 188);
			On(TowerAttack, 190);
			On(Droiyan, 203, 204, 205, 206, 207);
			On(GuildVS, 181, 182, 186, 187);
			On(r => Opponent(new JObject { ["get_user_formation"] = 0 }, "get_user_"), 185);
			On(Ranking, 54);
		}

		JObject Rec(string mode) => (JObject)(Obj("records")[mode] ?? (Obj("records")[mode] = new JObject()));

		long RecordAdd(string mode, string key, long n)
		{
			var rec = Rec(mode);
			rec[key] = ((long?)rec[key] ?? 0) + n;
			return (long)rec[key];
		}

		JObject Record(string mode)
		{
			var o = (JObject)Rec(mode).DeepClone();
			o["match_user_list"] = new JArray(Users().Take(3).Select(u => new JObject { ["user_seq"] = u["user_seq"], ["nickname"] = u["nickname"], ["level"] = u["level"],
				["point"] = 1000, ["rank"] = 10, ["per"] = 10, ["grade"] = u["champions_grade"] ?? 0, ["match_result"] = 0, ["url_show"] = 0 }));
			return o;
		}

		static JObject Start(JObject o)
		{
			o["time"] = Now;
			return o;
		}

		// A battle's end: the account's exp, and exp for the heroes of the first party when won.
		JObject End(JObject o, bool won, int exp = 20)
		{
			o["time"] = Now;
			AddExp(won ? exp : exp / 4);
			o["accountexp"] = o["user_exp"] = Get("exp");
			o["accountlevel"] = o["user_level"] = Get("level");
			o["user_heart_max"] = Get("heart_max");
			o["user_gold"] = Get("gold");
			o["user_crystal"] = Get("crystal");
			if (won)
				o["user_update_heros"] = new JArray(PartyHeroes().Select(h => { AddHeroExp(h, exp); return h; }));
			return o;
		}

		JObject StoryStart(Req r)
		{
			if (Get("game_key") < 1)
				return new JObject { ["result"] = 1 };
			Add("game_key", -1);
			var o = Start(new JObject { ["game_key"] = Get("game_key"), ["key_time"] = 0 });
			for (int a = 1; a <= 3; a++)
			{
				o["area" + a + "_gold"] = o["original_area" + a + "_gold"] = AreaGold[a - 1].ToString();
				o["area" + a + "_exp"] = AreaExp[a - 1].ToString();
				foreach (var k in new[] { "buff", "limited", "domination" })
					o[k + "_area" + a + "_gold"] = 0;
			}
			return o;
		}

		// end_type: how many of the map's 3 areas were cleared. Their gold is added; a full clear of the last map opens the next and drops an item.
		JObject StoryEnd(Req r)
		{
			int areas = Math.Clamp(r.I("end_type"), 0, 3), map = r.I("map_index");
			Add("gold", AreaGold.Take(areas).Sum());
			var items = new JArray();
			if (areas == 3)
			{
				if (map >= Get("last_stage") && map < 3)
					Acc["last_stage"] = map + 1;
				items.Add(Grant(201 + map % 3));
				var e = Arr("map_exp").FirstOrDefault(m => (int)m["map_index"] == map);
				if (e == null)
					Arr("map_exp").Add(new JObject { ["map_index"] = map, ["exp"] = 1 });
				else
					e["exp"] = (int)e["exp"] + 1;
			}
			var o = End(new JObject { ["insert_items"] = items }, areas > 0, AreaExp.Take(areas).Sum());
			o["user_last_stage"] = Get("last_stage");
			return o;
		}

		// The matched opponent: the first other player, with its heroes.
		JObject Opponent(JObject o, string prefix)
		{
			var u = Users().FirstOrDefault() ?? new JObject { ["user_seq"] = "0", ["heroes"] = new JArray() };
			var heroes = ((JArray)u["heroes"] ?? new JArray()).OfType<JObject>().Select((h, i) => { var c = (JObject)h.DeepClone(); c["slot"] = i; return c; }).ToList();
			if (prefix == "get_user_")
			{
				o["get_user_hero"] = new JArray(heroes);
				o["get_user_item"] = new JArray();
				o["get_user_badge"] = new JArray();
				return o;
			}
			o["match_user_seq"] = u["user_seq"];
			o["match_user_nickname"] = u["nickname"];
			o["match_user_level"] = u["level"];
			o["match_user_rank"] = 10;
			o["match_user_per"] = 10;
			o["match_user_grade"] = u["champions_grade"] ?? 0;
			o["match_user_formation"] = 0;
			o["match_user_hero_index"] = u["hero_index"];
			o["match_user_heros_info"] = new JArray(heroes);
			o["match_user_items_info"] = new JArray();
			o["match_user_badges_info"] = new JArray();
			o["target_buff_info"] = new JArray();
			return o;
		}

		JObject MatchStart(Req r)
		{
			var o = Start(new JObject { ["count"] = Rec("arena")["count"], ["key_time"] = 0, ["point"] = Rec("arena")["point"], ["my_formation"] = 0, ["formation"] = 0 });
			return Opponent(o, "match_user_");
		}

		JObject ArenaEnd(Req r)
		{
			bool won = r.I("is_win") == 1;
			int gain = won ? 10 : 0;
			var o = End(new JObject { ["point"] = RecordAdd("arena", "point", gain), ["get_point"] = gain, ["bonus_point"] = 0,
				["successive_count"] = won ? RecordAdd("arena", "successive_count", 1) : (long)(Rec("arena")["successive_count"] = 0L), ["gold"] = Add("gold", r.I("get_gold")) }, won);
			if (won)
				RecordAdd("arena", "win", 1);
			return o;
		}

		JObject HeroBattleEnter(string type)
		{
			var hb = Rec("hero_battle");
			var bd = Rec("boss_defence");
			return new JObject
			{
				["arena_spare_point"] = 0, ["arena_point"] = hb["point"], ["arena_rank"] = 10, ["arena_per"] = 10, ["arena_win"] = hb["win"], ["arena_count"] = hb["count"],
				["arena_last_rank"] = 0, ["arena_last_point"] = 0, ["arena_last_per"] = 0, ["stamina"] = 5, ["stamina_time"] = 0,
				["defence_point"] = bd["point"], ["defence_rank"] = 10, ["defence_per"] = 10, ["defence_win"] = 0, ["defence_count"] = bd["count"],
				["defence_last_rank"] = 0, ["defence_last_point"] = 0, ["defence_last_per"] = 0, ["boss_index"] = "2005", ["boss_hp"] = bd["boss_hp"], ["boss_max_hp"] = bd["boss_max_hp"],
				["start_date"] = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"), ["end_date"] = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"),
				["defence_last_start_date"] = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd HH:mm:ss"), ["map_index"] = type == "57" ? 1003 : type == "72" ? 1004 : 1001,
				["guild_tower_point"] = 0, ["guild_tower_rank"] = 0, ["guild_tower_per"] = 0, ["guild_tower_join_count"] = "0", ["guild_tower_boss_hp"] = 100000, ["guild_tower_boss_max_hp"] = 100000,
			};
		}

		// type: 0 info, 1 enter, 2 start, 3 end (the guild's raid on its land).
		JObject Dominion(Req r)
		{
			var o = new JObject { ["membergrade"] = (int?)Find(Members(), "user_seq", Uid)?["membergrade"] ?? 2, ["no_territory"] = Obj("guild")["no_territory"] ?? 0,
				["territory_select_time"] = "", ["map_index"] = "4021", ["guild"] = new JObject { ["rank"] = 1, ["rank_per"] = 1, ["score"] = "0", ["join_count"] = "0" },
				["boss_hp"] = 100000, ["boss_max_hp"] = 100000, ["join_count"] = "0", ["guild_heart"] = Obj("guild")["guildheart"] ?? 0, ["member_heros"] = new JArray(),
				["member_list_score"] = new JArray(), ["territory"] = new JArray(), ["target_buff_info"] = new JArray(), ["guild_tower_raid_clear_crystal"] = 0,
				["guild_tower_boss_hp"] = 100000, ["guild_tower_boss_max_hp"] = 100000, ["personal_point"] = r.S("point") == "" ? "0" : r.S("point"), ["guild_tower_point"] = "0" };
			if (r.S("gold") != "")
				Add("gold", r.I("gold"));
			o["gold"] = Get("gold");
			return r.I("type") >= 3 ? End(o, true) : Start(o);
		}

		JObject AntiqueEnd(Req r)
		{
			bool won = r.I("is_clear") == 1;
			if (won)
				Acc["relic_explore_progress_stage"] = Get("relic_explore_progress_stage") + 1;
			var o = End(new JObject { ["user_magic_pouder"] = Add("relic_explore_magic_meal_count", won ? 10 : 0), ["reward_info"] = new JObject(), ["master_new"] = new JArray() }, won);
			return o;
		}

		// type: 0 info, 1 start, 2 end, 3 revival; 4-7 the summon room (Shop.cs).
		JObject WeeklyDungeon(Req r)
		{
			var info = new JObject { ["defence_stone"] = Get("defence_stone"), ["ranged_stone"] = Get("ranged_stone"), ["melee_stone"] = Get("melee_stone"), ["heal_stone"] = Get("heal_stone"),
				["last_difficulty"] = 0, ["exchange_ticket"] = Get("exchange_ticket"), ["choose_ticket"] = Get("choose_ticket"), ["last_time"] = "" };
			var o = new JObject { ["user_info"] = info, ["time"] = Now, ["map_index"] = (3001 + (int)DateTime.Now.DayOfWeek % 4).ToString(), ["crystal"] = Get("crystal") };
			if (r.I("type") == 2)
			{
				o["gold"] = "100";
				foreach (var (k, acc) in new[] { ("defence", "defence_stone"), ("melee", "melee_stone"), ("ranged", "ranged_stone"), ("heal", "heal_stone"), ("exchange_ticket", "exchange_ticket") })
				{
					o["add" + k] = "1";
					o["now" + k] = Add(acc, 1).ToString();
				}
				Add("gold", 100);
				o = End(o, true);
			}
			if (r.I("type") >= 4)
				return SummonStone(r, o);
			foreach (var k in new[] { "defence_stone", "melee_stone", "ranged_stone", "heal_stone", "exchange_ticket", "choose_ticket" })
				o[k] = Get(k);
			return o;
		}

		// type: 0 info, 1 start, 2 stage end (the next stage), 3 give up.
		JObject TimeAttack(Req r)
		{
			var o = new JObject { ["daily_timeattack_count"] = Get("daily_timeattack_cnt"), ["daily_max_count"] = Get("daily_max_count"), ["min_key_count"] = Get("min_key_count"),
				["sec_time"] = "300", ["stage_count"] = 1, ["map_index"] = 3301, ["game_key"] = Get("game_key"), ["next_stage_count"] = r.I("stage_count") + 1, ["next_map_index"] = 3301 };
			if (r.I("type") == 1)
				o["daily_timeattack_count"] = Add("daily_timeattack_cnt", 1);
			return r.I("type") == 2 ? End(o, true) : Start(o);
		}

		// type: 0 info, 1 start, 2 end.
		JObject TowerAttack(Req r)
		{
			var rec = Rec("tower_attack");
			var o = Start(new JObject { ["last_camp_level"] = rec["camp_level"] ?? 1, ["max_clear_count"] = 10, ["item_index_pay_charge_fee"] = 2, ["gold"] = Get("gold"),
				["start_stage"] = rec["camp_level"] ?? 1, ["start_map_index"] = 3401, ["reward_item_info"] = new JArray(), ["reward_buff_info"] = new JArray(),
				["org_new_recode_time"] = rec["play_time"] ?? "0", ["play_time"] = r.S("play_time"), ["is_new_recode"] = 0 });
			for (int a = 1; a <= 3; a++)
			{
				o["area" + a + "_gold"] = o["original_area" + a + "_gold"] = AreaGold[a - 1].ToString();
				o["area" + a + "_exp"] = AreaExp[a - 1].ToString();
				o["buff_area" + a + "_gold"] = o["limited_area" + a + "_gold"] = 0;
			}
			if (r.I("type") == 2 && r.I("is_clear") == 1)
			{
				rec["camp_level"] = Math.Max((int?)rec["camp_level"] ?? 1, r.I("camp_level") + 1);
				o["last_camp_level"] = rec["camp_level"];
			}
			return r.I("type") == 2 ? End(o, r.I("is_clear") == 1) : o;
		}

		// 203 lobby, 204 difficulty, 205 refresh, 206 start / take reward, 207 end.
		JObject Droiyan(Req r)
		{
			var rec = Rec("droiyan");
			if (r.S("packet_type") == "204")
				rec["difficult"] = r.I("difficult");
			if (r.S("packet_type") == "207")
				rec["cur_step"] = Math.Min(40, ((int?)rec["cur_step"] ?? 1) + 1);
			var o = new JObject { ["playinfo"] = new JObject { ["difficult"] = rec["difficult"] ?? 0, ["cur_step"] = rec["cur_step"] ?? 1, ["init_count"] = 0 },
				["server_time"] = Now, ["formation"] = 0, ["skill_wait_time"] = 5, ["deadlist"] = new JObject { ["ally"] = new JArray(), ["enemy"] = new JArray() } };
			var enemy = Opponent(new JObject(), "match_user_");
			o["enemyinfo"] = new JObject { ["grade"] = 3, ["hero_infos"] = enemy["match_user_heros_info"], ["item_infos"] = new JArray(), ["badge_infos"] = new JArray() };
			if (r.S("packet_type") == "206" && r.S("play_step") != "" && r.Seq("hero").Count == 0)
				o["reward"] = new JObject { ["gold"] = 100, ["rune"] = 0, ["box_item"] = new JArray() };
			return o;
		}

		JObject GuildVS(Req r)
		{
			var o = Start(new JObject { ["rank"] = 0, ["win_count"] = 0, ["contribution"] = 0, ["fight_count"] = 0, ["arrycooltime"] = new JArray(), ["enemycooltime"] = new JArray(),
				["after_honor_point"] = Get("honor_point"), ["add_honor_point"] = 0, ["contribution_point"] = 0, ["destroyed_fortress_attack_point"] = 0,
				["before_enemyfortress_hp"] = 0, ["after_enemyfortress_hp"] = 0, ["fortress_destroy_point"] = 0 });
			return o;
		}

		// rank_type picks the list; the account and the other players, by level.
		JObject Ranking(Req r)
		{
			var me = new JObject { ["user_seq"] = Uid, ["nickname"] = Acc["nickname"], ["level"] = Acc["level"], ["hero_index"] = 1001, ["point"] = Rec("arena")["point"], ["grade"] = 0 };
			var all = Users().Select(u => new JObject { ["user_seq"] = u["user_seq"], ["nickname"] = u["nickname"], ["level"] = u["level"], ["hero_index"] = u["hero_index"],
				["point"] = (int)u["level"] * 100, ["grade"] = u["champions_grade"] ?? 0 }).Append(me).OrderByDescending(o => (int)o["level"]).ToList();
			for (int i = 0; i < all.Count; i++)
			{
				all[i]["rank"] = all[i]["ranking"] = i + 1;
				all[i]["camp_level"] = 1;
				all[i]["buff_index"] = 0;
				all[i]["play_time"] = "0";
			}
			return new JObject { ["rank_list"] = new JArray(all), ["my_rank"] = me };
		}
	}
}
