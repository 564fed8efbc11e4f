// Stands in for the game's server: the battle modes (story, hero battle, arena, boss defence, towers, relics, dungeons...), their records (seed.json "records") and rankings.
using System;
using System.Collections.Generic;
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
			On(HeroBattleEnd, 48);
			On(ArenaEnd, 134);
			On(FriendBattleEnd, 64);
			On(r => HeroBattleEnter(r.S("packet_type")), 49, 57, 72);
			// The spare points (the defence team's wins) are collected into the hero battle's points.
			On(r => Done(() => { RecordAdd("hero_battle", "point", RecordAdd("hero_battle", "spare_point", 0)); Rec("hero_battle")["spare_point"] = 0; }), 130);
			On(r => Start(new JObject { ["defence_count"] = RecordAdd("boss_defence", "count", 1), ["map_index"] = 1003, ["boss_hp"] = Rec("boss_defence")["boss_hp"], ["after_crystal"] = Get("crystal") }), 58, 162);
			// The tower defence's end: its points, gold and the damage dealt to the shared boss (cleared when its hp is gone).
			On(r => End(new JObject { ["gold"] = Add("gold", r.I("gold")), ["defence_point"] = RecordAdd("boss_defence", "point", r.I("point")), ["recv_item"] = new JArray(),
				["hp"] = RecordAdd("boss_defence", "boss_hp", -Math.Min(r.I("damage"), (long)Rec("boss_defence")["boss_hp"])), ["is_clear"] = (long)Rec("boss_defence")["boss_hp"] <= 0 ? "1" : "0" }, true), 59);
			On(r => Start(new JObject { ["defence_count"] = 1, ["guild_heart"] = Obj("guild")["guildheart"], ["map_index"] = 1004, ["member_heros"] = MemberHeroes(r),
				["guild_tower_boss_hp"] = 100000, ["guild_tower_boss_max_hp"] = 100000 }), 73);
			On(Dominion, 161);
			// The guild's land for the dominion war: chosen on the dominion's day (StartLoadInfo's domination_apply_week), once that day.
			On(r =>
			{
				if (DominionWeek != ((int)DateTime.Now.DayOfWeek).ToString())
					return new JObject { ["result"] = 708 };
				if (((string)Obj("guild")["territory_select_time"] ?? "").StartsWith(DateTime.Now.ToString("yyyy-MM-dd")))
					return new JObject { ["result"] = 709 };
				Obj("guild")["no_territory"] = r.I("no_territory");
				Obj("guild")["territory_select_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				return new JObject();
			}, 157);
			On(r => new JObject { ["user_stage"] = Get("infinite_tower"), ["kakao_stage"] = new JArray(), ["friend_stage"] = new JArray(), ["guild_stage"] = new JArray() }, 79);
			On(r => Get("game_key") < 1 ? new JObject { ["result"] = 1 } : Start(new JObject { ["game_key"] = Add("game_key", -1) }), 80);
			// end_type: the areas cleared; all 3 clear the floor and open the next.
			On(r => End(new JObject { ["infinite_tower_stage"] = r.I("end_type") >= 3 ? Acc["infinite_tower"] = Math.Max(Get("infinite_tower"), r.I("map_index") + 1) : Acc["infinite_tower"] }, r.I("end_type") >= 3), 81);
			On(r => new JObject { ["item_index_pay_charge_fee"] = 2, ["skill_pay_type"] = 0, ["pay_count"] = 10, ["count"] = Get("relic_ticket"), ["key_time"] = 0 }, 121);
			On(r => new JObject { ["friend_hero_list"] = new JArray(new[] { r.S("friend_seq1"), r.S("friend_seq2") }.Select(User).Where(u => u != null).Select(u => u["heroes"][0])), ["target_buff_info"] = new JArray() }, 122);
			// The exploration's start: a ticket for the chosen hero (none left: 1153; none chosen: refused, which the party popup's confirm, OnClickViewParty, keeps from being sent).
			On(r => Get("relic_ticket") <= 0 ? new JObject { ["result"] = 1153 } : Hero(r.S("hero_seq")) == null ? new JObject { ["result"] = 1 } : new JObject { ["count"] = Add("relic_ticket", -1), ["time"] = Now }, 123);
			On(AntiqueEnd, 124);
			On(WeeklyDungeon, 152);
			// type 1: the event (open this week), 2: its dungeon's clears (StoryEnd counts them) and the most allowed.
			On(r => new JObject { ["event_id"] = "1", ["state"] = 1, ["start_date"] = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"),
				["end_date"] = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"), ["value"] = Rec("event_dungeon")["clear"] ?? 0, ["max_count"] = 3 }, 180);
			On(TimeAttack, 188);
			On(TowerAttack, 190);
			On(Droiyan, 203, 204, 205, 206, 207);
			On(GuildVS, 181, 182, 186, 187);
			On(GuildVSLobby, 179);
			On(r => Opponent(new JObject { ["get_user_formation"] = 0 }, "get_user_", r.S("get_user_seq")), 185);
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
			// The account's rank and per, and each listed user with its kept arena points, rank and per, as the ranking shows them,
			// and the result of the last fight against them (ArenaEnd).
			var ranked = Players(mode, "point");
			JObject Of(JToken u) => ranked.First(p => (string)p["user_seq"] == (string)u["user_seq"]);
			JObject me = Of(Acc);
			o["rank"] = me["rank"];
			o["per"] = me["per"];
			o["match_user_list"] = new JArray(Users().Take(3).Select(u =>
			{
				JObject p = Of(u);
				var m = new JObject { ["user_seq"] = u["user_seq"], ["nickname"] = u["nickname"], ["level"] = u["level"], ["point"] = p["point"], ["rank"] = p["rank"], ["per"] = p["per"],
					["grade"] = u["champions_grade"] ?? 0, ["match_result"] = 1, ["url_show"] = 0 };
				m.Merge(o["results"]?[(string)u["user_seq"]]);
				return m;
			}));
			o.Remove("results");
			return o;
		}

		JObject Start(JObject o)
		{
			o["time"] = Now;
			return o;
		}

		// A battle's end: the account's exp, and exp for the heroes of the party that fought (the first unless told) when won (heroExp, or the account's where none is given), in the modes whose end the client reads them from (heroes).
		JObject End(JObject o, bool won, int exp = 20, bool heroes = false, int party = 0, int? heroExp = null)
		{
			o["time"] = Now;
			AddExp(won ? exp : exp / 4);
			o["accountexp"] = o["user_exp"] = Get("exp");
			o["accountlevel"] = o["user_level"] = Get("level");
			o["user_heart_max"] = Get("heart_max");
			o["user_gold"] = Get("gold");
			o["user_crystal"] = Get("crystal");
			if (won && heroes)
				o["user_update_heros"] = new JArray(PartyHeroes(party).Select(h => { AddHeroExp(h, heroExp ?? exp); return h; }));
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
				if (map / 100 == 31)	// the event dungeon's maps
					RecordAdd("event_dungeon", "clear", 1);
				var e = Arr("map_exp").FirstOrDefault(m => (int)m["map_index"] == map);
				if (e == null)
					Arr("map_exp").Add(new JObject { ["map_index"] = map, ["exp"] = 1 });
				else
					e["exp"] = (int)e["exp"] + 1;
			}
			// The account gets the map's account exp (ResMap AccountExp); the areas' exp is the heroes'.
			int accountExp = (int?)Table("ResMap").FirstOrDefault(m => (string)m["sindex"] == map.ToString())?["AccountExp"] ?? 0;
			var o = End(new JObject { ["insert_items"] = items }, areas > 0, accountExp, true, heroExp: AreaExp.Take(areas).Sum());
			o["user_last_stage"] = Get("last_stage");
			return o;
		}

		// The matched opponent: the first other player, with its heroes, and its rank and per in the mode's list (mode).
		JObject Opponent(JObject o, string prefix, string seq = "", string mode = "arena")
		{
			var u = User(seq) ?? Users().FirstOrDefault() ?? new JObject { ["user_seq"] = "0", ["heroes"] = new JArray() };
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
			var ranked = Players(mode, "point").FirstOrDefault(p => (string)p["user_seq"] == (string)u["user_seq"]);
			o["match_user_rank"] = ranked?["rank"] ?? 0;
			o["match_user_per"] = ranked?["per"] ?? 0;
			o["match_user_grade"] = u["champions_grade"] ?? 0;
			o["match_user_formation"] = 0;
			o["match_user_hero_index"] = u["hero_index"];
			o["match_user_heros_info"] = new JArray(heroes);
			o["match_user_items_info"] = new JArray();
			o["match_user_badges_info"] = new JArray();
			o["target_buff_info"] = new JArray();
			o["friend_enter_battle"] = o["match_user_heros_info"];
			return o;
		}

		// 50 hero battle, 133 arena (an arena ticket; the chosen opponent), 63 a friend battle (the friend's heroes; no ticket).
		JObject MatchStart(Req r)
		{
			string type = r.S("packet_type"), mode = type == "50" ? "hero_battle" : "arena";
			if (type == "133" && RecordAdd("arena", "count", 0) <= 0)
				return new JObject { ["result"] = 1128 };
			if (type == "63" && r.S("battle_type") == "1" && Arr("deck").Count(d => (int)d["party"] == 4) < 7)
				return new JObject { ["result"] = 1130 };
			var o = Start(new JObject { ["count"] = type == "133" ? RecordAdd("arena", "count", -1) : Rec("arena")["count"], ["key_time"] = 0,
				["point"] = Rec(mode)["point"], ["my_formation"] = Rec("arena")["formation"] ?? 0, ["formation"] = 0 });
			return Opponent(o, "match_user_", type == "63" ? r.S("friend_seq") : r.S("match_user_seq"), mode);
		}

		// A hero battle's end: a ticket used, the count and wins, 10 points for a win.
		JObject HeroBattleEnd(Req r)
		{
			bool won = r.I("b_is_win") == 1;
			Rec("hero_battle")["stamina"] ??= 10;
			RecordAdd("hero_battle", "stamina", -1);
			RecordAdd("hero_battle", "count", 1);
			RecordAdd("hero_battle", "win", won ? 1 : 0);
			// Each win is also a win of the player's defence team against others (3 spare points, which the mode's screen collects with 130).
			RecordAdd("hero_battle", "spare_point", won ? 3 : 0);
			return End(new JObject { ["arena_point"] = RecordAdd("hero_battle", "point", won ? 10 : 0) }, won);
		}

		// A friend battle's end: a game key for each of the first 50 a day.
		JObject FriendBattleEnd(Req r)
		{
			var o = new JObject { ["time"] = Now };
			if (Get("friend_battle_get_key_count") < 50)
			{
				Add("friend_battle_get_key_count", 1);
				o["user_key"] = Add("game_key", 1);
			}
			return o;
		}

		JObject ArenaEnd(Req r)
		{
			bool won = r.I("is_win") == 1;
			int gain = won ? 10 : 0;
			var o = End(new JObject { ["point"] = RecordAdd("arena", "point", gain), ["get_point"] = gain, ["bonus_point"] = 0,
				["successive_count"] = won ? RecordAdd("arena", "successive_count", 1) : (long)(Rec("arena")["successive_count"] = 0L), ["gold"] = Add("gold", r.I("get_gold")) }, won);
			if (won)
				RecordAdd("arena", "win", 1);
			var results = (JObject)(Rec("arena")["results"] ??= new JObject());
			results[r.S("match_user_seq")] = new JObject { ["match_result"] = won ? 2 : 3, ["ally_point"] = r.I("ally_point"), ["enemy_point"] = r.I("enemy_point") };
			return o;
		}

		JObject HeroBattleEnter(string type)
		{
			var hb = Rec("hero_battle");
			var bd = Rec("boss_defence");
			// The account's ranks and pers, as the modes' rankings show them (the guild tower's: the dominion's players).
			JObject arena = MyRank("hero_battle"), defence = MyRank("boss_defence"), tower = MyRank("dominion", "score");
			return new JObject
			{
				["arena_spare_point"] = hb["spare_point"] ?? 0, ["arena_point"] = hb["point"], ["arena_rank"] = arena["rank"], ["arena_per"] = arena["per"], ["arena_win"] = hb["win"], ["arena_count"] = hb["count"],
				["arena_last_rank"] = 0, ["arena_last_point"] = 0, ["arena_last_per"] = 0, ["stamina"] = hb["stamina"] ?? 10, ["stamina_time"] = 0,
				["defence_point"] = bd["point"], ["defence_rank"] = defence["rank"], ["defence_per"] = defence["per"], ["defence_win"] = 0, ["defence_count"] = bd["count"],
				["defence_last_rank"] = 0, ["defence_last_point"] = 0, ["defence_last_per"] = 0, ["boss_index"] = "2005", ["boss_hp"] = bd["boss_hp"], ["boss_max_hp"] = bd["boss_max_hp"],
				["start_date"] = DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"), ["end_date"] = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss"),
				["defence_last_start_date"] = DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd HH:mm:ss"), ["map_index"] = type == "57" ? 1003 : type == "72" ? 1004 : 1001,
				["guild_tower_point"] = tower["point"], ["guild_tower_rank"] = tower["rank"], ["guild_tower_per"] = tower["per"], ["guild_tower_join_count"] = (Rec("dominion")["join_count"] ?? 0).ToString(), ["guild_tower_boss_hp"] = 100000, ["guild_tower_boss_max_hp"] = 100000,
			};
		}

		// type: 1 lobby, 2 land enter, 3 start, 4 end, 5 land state, 6 training (the guild's raid on its land: the damage comes off the land's boss,
		// the points add to the guild's score).
		JObject Dominion(Req r)
		{
			var rec = Rec("dominion");
			if (r.I("type") == 4)
			{
				rec["boss_hp"] = Math.Max(0, ((long?)rec["boss_hp"] ?? 100000) - (long)double.Parse(r.S("damage") == "" ? "0" : r.S("damage"), System.Globalization.CultureInfo.InvariantCulture));
				RecordAdd("dominion", "score", r.I("point"));
				RecordAdd("dominion", "join_count", 1);
				// The points are the guild's too, and the account's among its members.
				Obj("guild")["gtdpoint"] = (long)Obj("guild")["gtdpoint"] + r.I("point");
				if (Find(Members(), "user_seq", Uid) is JObject me)
					me["gtdpoint"] = ((long)me["gtdpoint"] + r.I("point")).ToString();
			}
			// The raid's start and training take the guild hearts that the party popup shows: 20 for each guild member called.
			if (r.I("type") == 3 || r.I("type") == 6)
				Obj("guild")["guildheart"] = (int)Obj("guild")["guildheart"] - 20 * Called(r).Count();
			// The guilds ranked within their lands, as the guild rankings by land rank them: each land is held by its first guild.
			// The guild's rank is answered for the land it chose only (none: 0).
			var lands = GuildRows(true);
			var mine = lands.FirstOrDefault(g => InGuild && (string)g["guild_seq"] == (string)Acc["guild_seq"] && (int)g["no_territory"] > 0 && (int)g["no_territory"] == r.I("no_territory"));
			var held = new JArray(lands.Where(g => (int)g["no_territory"] > 0 && (int)g["rank"] == 1).Select(g => new JObject { ["no_territory"] = g["no_territory"], ["guild_name"] = g["guildname"],
				["guild_mark"] = g["guildmark"], ["point"] = g["point"], ["destoryed_date"] = "" }));
			var o = new JObject { ["membergrade"] = (int?)Find(Members(), "user_seq", Uid)?["membergrade"] ?? 0, ["no_territory"] = Obj("guild")["no_territory"] ?? 0,
				["territory_select_time"] = Obj("guild")["territory_select_time"] ?? "", ["map_index"] = "4021", ["guild"] = new JObject { ["rank"] = mine?["rank"] ?? 0, ["rank_per"] = mine?["per"] ?? 0, ["score"] = (Obj("guild")["gtdpoint"] ?? 0).ToString(), ["join_count"] = (rec["join_count"] ?? 0).ToString() },
				["boss_hp"] = rec["boss_hp"] ?? 100000, ["boss_max_hp"] = 100000, ["join_count"] = (rec["join_count"] ?? 0).ToString(), ["guild_heart"] = Obj("guild")["guildheart"] ?? 0, ["member_heros"] = MemberHeroes(r),
				["member_list_score"] = new JArray(Members().Select(m => new JObject { ["member_seq"] = m["user_seq"], ["score"] = m["gtdpoint"] })), ["territory"] = held, ["target_buff_info"] = new JArray(), ["guild_tower_raid_clear_crystal"] = 0,
				["guild_tower_boss_hp"] = rec["boss_hp"] ?? 100000, ["guild_tower_boss_max_hp"] = 100000, ["personal_point"] = r.S("point") == "" ? "0" : r.S("point"), ["guild_tower_point"] = (Obj("guild")["gtdpoint"] ?? 0).ToString() };
			if (r.S("gold") != "")
				Add("gold", r.I("gold"));
			o["gold"] = Get("gold");
			return r.I("type") == 4 ? End(o, true) : Start(o);
		}

		// The guild members chosen for the raid (member1-3, "0" for none), in their order.
		static IEnumerable<string> Called(Req r) => r.Seq("member", 1, 3).Where(s => s != "0");

		// Each chosen member's first hero fights beside the party.
		JArray MemberHeroes(Req r) => new JArray(Called(r).Select(User).Where(u => u != null).Select(u => u["heroes"][0]));

		JObject AntiqueEnd(Req r)
		{
			bool won = r.I("is_clear") == 1;
			if (won)
				Acc["relic_explore_progress_stage"] = Get("relic_explore_progress_stage") + 1;
			// The hero chosen for the exploration gains the exp, not the deck.
			var o = End(new JObject { ["user_magic_pouder"] = Add("relic_explore_magic_meal_count", won ? 10 : 0), ["reward_info"] = new JObject(), ["master_new"] = new JArray() }, false, won ? 80 : 20);
			var h = Hero(r.S("hero_seq"));
			if (won && h != null)
			{
				AddHeroExp(h, 20);
				o["user_update_heros"] = new JArray(h);
			}
			return o;
		}

		// type: 0 info, 1 start, 2 end, 3 revival; 4-7 the summon room (Shop.cs).
		JObject WeeklyDungeon(Req r)
		{
			// The start keeps the boss (boss_type 0, 5, 10, 15: its map 3001-3004) and the difficulty; the end gives that boss's stone and keeps the clear's time.
			var rec = Rec("weekly_dungeon");
			if (r.I("type") == 1)
			{
				rec["boss"] = r.I("boss_type") / 5;
				rec["difficulty"] = r.I("difficulty");
			}
			var info = new JObject { ["defence_stone"] = Get("defence_stone"), ["ranged_stone"] = Get("ranged_stone"), ["melee_stone"] = Get("melee_stone"), ["heal_stone"] = Get("heal_stone"),
				["last_difficulty"] = rec["last_difficulty"] ?? 0, ["exchange_ticket"] = Get("exchange_ticket"), ["choose_ticket"] = Get("choose_ticket"), ["last_time"] = rec["last_time"] ?? "2000-01-01 00:00:00" };
			var o = new JObject { ["user_info"] = info, ["time"] = Now, ["map_index"] = (3001 + ((int?)rec["boss"] ?? 0)).ToString(), ["crystal"] = Get("crystal") };
			if (r.I("type") == 2)
			{
				o["gold"] = "100";
				string[] stones = { "defence", "melee", "ranged", "heal", "exchange_ticket" };
				for (int i = 0; i < stones.Length; i++)
				{
					int n = i == 4 || i == ((int?)rec["boss"] ?? 0) ? 1 : 0;
					o["add" + stones[i]] = n.ToString();
					o["now" + stones[i]] = Add(i == 4 ? stones[i] : stones[i] + "_stone", n).ToString();
				}
				rec["last_time"] = Now;
				rec["last_difficulty"] = rec["difficulty"];
				Add("gold", 100);
				o = End(o, true);
			}
			if (r.I("type") >= 4)
				return SummonStone(r, o);
			foreach (var k in new[] { "defence_stone", "melee_stone", "ranged_stone", "heal_stone", "exchange_ticket", "choose_ticket" })
				o[k] = Get(k);
			return o;
		}

		// True once a day: the first call of a day keeps the day under key, so a daily count starts anew.
		static bool NewDay(JObject o, string key)
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			if ((string)o[key] == today)
				return false;
			o[key] = today;
			return true;
		}

		// type: 0 start (a daily entry; none left of the day's daily_max_count: 1321), 1 stage end (the clear is recorded, the next stage of the camp's (stage_type)
		// ResTimeAttack follows, none after the last: map 0, which ends the run once its answer is in; exp for the party sent), 2 lobby info.
		JObject TimeAttack(Req r)
		{
			if (NewDay(Acc, "daily_timeattack_date"))
				Acc["daily_timeattack_cnt"] = 0;
			if (r.I("type") == 0 && Get("daily_timeattack_cnt") >= Get("daily_max_count"))
				return new JObject { ["result"] = 1321 };
			int stage = r.I("stage_count");
			int next = (int?)Table("ResTimeAttack").FirstOrDefault(t => (int)t["Type"] == r.I("stage_type") && (int)t["Stage"] == stage + 1)?["MapIndex"] ?? 0;
			var o = new JObject { ["daily_timeattack_count"] = Get("daily_timeattack_cnt"), ["daily_max_count"] = Get("daily_max_count"), ["min_key_count"] = Get("min_key_count"),
				["sec_time"] = "300", ["stage_count"] = stage, ["map_index"] = 3301, ["game_key"] = Get("game_key"), ["next_stage_count"] = stage + 1, ["next_map_index"] = next };
			if (r.I("type") == 0)
				o["daily_timeattack_count"] = Add("daily_timeattack_cnt", 1);
			if (r.I("type") != 1)
				return Start(o);
			var rec = Rec("time_attack");
			rec["best_stage"] = Math.Max((int?)rec["best_stage"] ?? 0, stage + 1);
			return End(o, true, heroes: true, party: r.I("party"));
		}

		// type: 1 lobby info (the entries left today, of max_count a day), 2 start (an entry, none left: 1323; its party kept for the end), 3 end (a clear opens
		// the next layer of the camp's tower; its play time, the first or faster than the camp's kept one, is its new record: the clear time the client shows).
		JObject TowerAttack(Req r)
		{
			var rec = Rec("tower_attack");
			string camp = "camp_level_" + r.I("camp_type"), time = "play_time_" + camp;	// each camp's layer and clear time
			if (NewDay(rec, "date"))
				rec["count"] = rec["max_count"];
			if (r.I("type") == 2 && (int)rec["count"] <= 0)
				return new JObject { ["result"] = 1323 };
			var o = Start(new JObject { ["last_camp_level"] = rec[camp] ?? 0, ["max_clear_count"] = rec["count"], ["item_index_pay_charge_fee"] = 2, ["gold"] = Get("gold"),
				["start_stage"] = 1, ["start_map_index"] = r.I("map_index") > 0 ? r.I("map_index") : 3401, ["reward_item_info"] = new JArray(), ["reward_buff_info"] = new JArray(),
				["org_new_recode_time"] = rec[time] ?? "0", ["play_time"] = r.S("play_time"), ["is_new_recode"] = 0 });
			for (int a = 1; a <= 3; a++)
			{
				o["area" + a + "_gold"] = o["original_area" + a + "_gold"] = AreaGold[a - 1].ToString();
				o["area" + a + "_exp"] = AreaExp[a - 1].ToString();
				o["buff_area" + a + "_gold"] = o["limited_area" + a + "_gold"] = 0;
			}
			if (r.I("type") == 2)
			{
				rec["playing_level"] = r.I("camp_level");
				rec["party"] = r.I("party_index");
				rec["count"] = (int)rec["count"] - 1;
			}
			if (r.I("type") == 3 && r.I("is_clear") == 1)
			{
				rec[camp] = Math.Max((int?)rec[camp] ?? 0, (int?)rec["playing_level"] ?? 1);
				o["last_camp_level"] = rec[camp];
				int kept = int.Parse((string)rec[time] ?? "0");
				if (kept == 0 || r.I("play_time") < kept)
				{
					rec[time] = o["org_new_recode_time"] = r.I("play_time").ToString();
					o["is_new_recode"] = 1;
				}
			}
			if (r.I("type") == 3)
				o["start_map_index"] = 0;		// a run is one layer: no next map
			return r.I("type") == 3 ? End(o, r.I("is_clear") == 1, heroes: true, party: (int?)rec["party"] ?? 0) : o;
		}

		// 203 lobby, 204 difficulty, 205 refresh, 206 start / take reward, 207 end.
		JObject Droiyan(Req r)
		{
			var rec = Rec("droiyan");
			if (r.S("packet_type") == "204")
				rec["difficult"] = r.I("difficult");
			var dead = (JObject)(rec["deadlist"] ??= new JObject { ["ally"] = new JArray(), ["enemy"] = new JArray() });
			var enemy = Opponent(new JObject(), "match_user_");
			// A battle's end: its dead stay dead; with every enemy dead the next step opens (and the enemy comes back whole).
			if (r.S("packet_type") == "207")
			{
				foreach (var side in new[] { "ally", "enemy" })
					foreach (var uid in r.Seq(side, 1, r.I(side + "_deadcount")).Where(u => !dead[side].Any(d => (string)d["hero_seq"] == u)))
						((JArray)dead[side]).Add(new JObject { ["hero_seq"] = uid });
				if (dead["enemy"].Count() >= enemy["match_user_heros_info"].Count())
				{
					rec["cur_step"] = Math.Min(40, ((int?)rec["cur_step"] ?? 1) + 1);
					dead["enemy"] = new JArray();
				}
			}
			var o = new JObject { ["playinfo"] = new JObject { ["difficult"] = rec["difficult"] ?? 0, ["cur_step"] = rec["cur_step"] ?? 1, ["init_count"] = 0 },
				["server_time"] = Now, ["formation"] = 0, ["skill_wait_time"] = 5, ["deadlist"] = dead.DeepClone() };
			o["enemyinfo"] = new JObject { ["grade"] = 3, ["hero_infos"] = enemy["match_user_heros_info"], ["item_infos"] = new JArray(), ["badge_infos"] = new JArray() };
			if (r.S("packet_type") == "206" && r.S("play_step") != "" && r.Seq("hero").Count == 0)
				o["reward"] = new JObject { ["gold"] = 100, ["rune"] = 0, ["box_item"] = new JArray() };
			return o;
		}

		// The guild war's enemy: the first other guild.
		JObject EnemyGuild => (JObject)Arr("other_guilds").FirstOrDefault() ?? new JObject();

		// The guild war's lobby: the two guilds' four fortresses (their hp) and points.
		JObject GuildVSLobby(Req r)
		{
			var rec = Rec("guild_vs");
			var enemy = EnemyGuild;
			var o = new JObject { ["ally_fortress"] = rec["ally_fortress"] ?? new JArray(10000, 10000, 10000, 10000), ["enemy_fortress"] = rec["enemy_fortress"] ?? new JArray(10000, 10000, 10000, 10000),
				["ally_point"] = rec["ally_point"] ?? 0, ["enemy_point"] = rec["enemy_point"] ?? 0, ["enemy_name"] = enemy["guildname"], ["enemy_guildmark"] = enemy["guildmark"],
				["my_fortress"] = 4, ["daily_max_play_count"] = 3, ["total_max_play_count"] = 10, ["ally_participation_rate"] = 0, ["enemy_participation_rate"] = 0 };
			for (int i = 1; i <= 4; i++)
				o["fortress_" + i + "_max_hp"] = 10000;
			return o;
		}

		// 181 ready: the fortress's guardians (our members but me, the enemy guild's members); 182 start; 186 a round's end;
		// 187 the end: the fight is counted, a win takes the fortress hp and gives the guild the points and me honor.
		JObject GuildVS(Req r)
		{
			var rec = Rec("guild_vs");
			var o = Start(new JObject { ["rank"] = 0, ["win_count"] = rec["win_count"] ?? 0, ["contribution"] = rec["ally_point"] ?? 0, ["fight_count"] = rec["fight_count"] ?? 0,
				["after_honor_point"] = Get("honor_point"), ["add_honor_point"] = 0, ["contribution_point"] = 0, ["destroyed_fortress_attack_point"] = 0,
				["before_enemyfortress_hp"] = 0, ["after_enemyfortress_hp"] = 0, ["fortress_destroy_point"] = 0 });
			var enemy = EnemyGuild;
			o["arrycooltime"] = new JArray(Members().Select(m => Guardian(m, "use_cooltime")));
			// The enemy fortress's full list of guardians (the choice popup's 10 cards, Utility.Game.GUILD_VS_MAX_GUARDIAN_COUNT): the enemy guild's members, again from its first where it has fewer.
			var guards = ((JArray)enemy["members"] ?? new JArray()).ToList();
			o["enemycooltime"] = new JArray(Enumerable.Range(0, guards.Count > 0 ? 10 : 0).Select(i => Guardian(guards[i % guards.Count], "use_enemy_cooltime")));
			if (r.S("packet_type") == "182")
			{
				rec["fortress"] = r.I("enemy_fortress");
				// The fight's two pairs, for its log row: me and the guild member beside me, the two enemy guardians.
				rec["fighters"] = new JArray(new[] { Uid, r.S("guild_member_seq"), r.S("enemy_seq_one"), r.S("enemy_seq_two") }.Select(s => s == Uid ? Acc["nickname"] : User(s)?["nickname"] ?? ""));
			}
			if (r.S("packet_type") == "186")
				rec["round"] = r.I("round");
			if (r.S("packet_type") == "187")
			{
				bool won = r.I("ally_score") > r.I("enemy_score");
				RecordAdd("guild_vs", "fight_count", 1);
				var hp = (JArray)(rec["enemy_fortress"] ??= new JArray(10000, 10000, 10000, 10000));
				int f = Math.Clamp(((int?)rec["fortress"] ?? 1) - 1, 0, 3), before = (int)hp[f], point = won ? 100 : 10;
				if (won)
				{
					RecordAdd("guild_vs", "win_count", 1);
					hp[f] = Math.Max(0, before - 2500);
				}
				RecordAdd("guild_vs", "ally_point", point);
				o["win_count"] = rec["win_count"] ?? 0;
				o["fight_count"] = rec["fight_count"];
				o["contribution_point"] = point;
				o["add_honor_point"] = point / 10;
				o["after_honor_point"] = Add("honor_point", point / 10);
				o["before_enemyfortress_hp"] = before;
				o["after_enemyfortress_hp"] = hp[f];
				// The fight's log row (newest first): a win that empties the fortress destroys it (type 1), else a battle (0); the winners' pair named first.
				var names = (JArray)rec["fighters"] ?? new JArray("", "", "", "");
				int w = won ? 0 : 2, l = 2 - w;
				History().Insert(0, new JObject { ["time"] = Now, ["type"] = won && (int)hp[f] == 0 ? 1 : 0, ["user_seq"] = Uid, ["attack_guild_seq"] = Acc["guild_seq"],
					["win_guild_seq"] = won ? Acc["guild_seq"] : enemy["guild_seq"], ["lose_score"] = won ? r.I("enemy_score") : r.I("ally_score"), ["get_point"] = point,
					["fortress_num"] = f + 1, ["win_user_name_1"] = names[w], ["win_user_name_2"] = names[w + 1], ["lose_user_name_1"] = names[l], ["lose_user_name_2"] = names[l + 1] });
			}
			return o;
		}

		// The guild war's fights, newest first (187 keeps them; the log and the contribution list read them).
		JArray History() => (JArray)(Rec("guild_vs")["history"] ??= new JArray());

		static JObject Guardian(JToken m, string used) => new JObject { ["user_seq"] = m["user_seq"], [used] = 0,
			["info"] = new JObject { ["nickname"] = m["nickname"], ["level"] = m["level"], ["champions_grade"] = m["champions_grade"] ?? 0, ["last_cl_rank"] = 0, ["last_cl_per"] = 0 } };

		// rank_type picks the list: the guild ranks (2, 3, 6) every guild by its points; the others the account and the other players (b_is_friend: the friends)
		// by their record of that mode (0 hero battle, 1, 13, 14 tower defence, 4, 9, 10 dominion, 12 a space crevice camp's level, else the arena);
		// 11 the guild war: the account's guild and its enemy (GuildVSLobby's) with their points and their guild ranks. The lists by land (2 the guilds',
		// 9 the dominion's players) keep the rows of the land asked (no_territory: a guild's, a player's guild's), each ranked within its land.
		// search_string keeps the rows of the names that hold it, with their ranks (in the lists by land, of any land: the row names its land).
		JObject Ranking(Req r)
		{
			string find = r.S("search_string");
			int type = r.I("rank_type");
			bool byLand = type == 2 || type == 9;
			bool Shown(JToken o, string name) => find != "" ? name.Contains(find, StringComparison.OrdinalIgnoreCase) && (!byLand || (int)o["no_territory"] > 0)
				: !byLand || (int)o["no_territory"] == r.I("no_territory");
			if (type == 11)
			{
				var guilds = GuildRows();
				JObject ally = InGuild ? guilds.FirstOrDefault(g => (string)g["guild_seq"] == (string)Acc["guild_seq"]) : null;
				JObject enemy = guilds.FirstOrDefault(g => (string)g["guild_seq"] == (string)EnemyGuild["guild_seq"]);
				if (ally == null || enemy == null || !Shown(ally, (string)ally["guildname"]) && !Shown(enemy, (string)enemy["guildname"]))
					return new JObject { ["rank_list"] = new JArray() };
				var match = new JObject();
				foreach (var (i, g, point) in new[] { (1, ally, "ally_point"), (2, enemy, "enemy_point") })
				{
					match["guild_seq_" + i] = g["guild_seq"];
					match["guild_name_" + i] = g["guildname"];
					match["guild_mark_" + i] = g["guildmark"];
					match["guild_point_" + i] = Rec("guild_vs")[point] ?? 0;
					match["guild_rank_" + i] = g["rank"];
					match["guild_per_" + i] = g["per"];
				}
				return new JObject { ["rank_list"] = new JArray(match) };
			}
			if (new[] { 2, 3, 6 }.Contains(type))
			{
				var guilds = GuildRows(byLand);
				foreach (var g in guilds)
				{
					g["chams_rank"] = g["rank"];
					g["chams_point"] = g["point"];
				}
				return new JObject { ["rank_list"] = new JArray(guilds.Where(g => Shown(g, (string)g["guildname"]))) };
			}
			string mode = type switch { 0 => "hero_battle", 1 or 13 or 14 => "boss_defence", 4 or 9 or 10 => "dominion", 12 => "tower_attack", _ => "arena" };
			string key = mode == "dominion" ? "score" : mode == "tower_attack" ? "camp_level_" + r.I("camp_type") : "point";
			var all = Players(mode, key, r.I("b_is_friend") != 0, byLand);
			return new JObject { ["rank_list"] = new JArray(all.Where(o => Shown(o, (string)o["nickname"]))), ["my_rank"] = all.First(o => (string)o["user_seq"] == Uid) };
		}

		// The rankings' order: the rows by their points, each with its rank and per (the rank's part in 100) among the rows of its land (byLand) or among all.
		static List<JObject> Ranked(IEnumerable<JObject> rows, bool byLand = false)
		{
			var all = rows.OrderByDescending(o => (long)o["point"]).ToList();
			foreach (var land in all.GroupBy(o => byLand ? (int)o["no_territory"] : 0))
			{
				int rank = 0, n = land.Count();
				foreach (var o in land)
				{
					o["rank"] = o["ranking"] = ++rank;
					o["per"] = rank * 100 / n;
				}
			}
			return all;
		}

		// The account and the other players (friends: the friends only), each a row of its record of the mode (its points: key) with its guild and the guild's land, ranked.
		List<JObject> Players(string mode, string key, bool friends = false, bool byLand = false)
		{
			JObject Row(JToken u, JToken rec)
			{
				var g = AnyGuild((string)u["guild_seq"] ?? "");
				return new JObject { ["user_seq"] = u["user_seq"], ["nickname"] = u["nickname"], ["level"] = u["level"], ["hero_index"] = u["hero_index"],
					["point"] = rec?[key] ?? 0, ["camp_level"] = rec?[key] ?? 0, ["play_time"] = rec?["play_time_" + key] ?? "0", ["grade"] = u["champions_grade"] ?? 0, ["buff_index"] = 0,
					["guildname"] = g?["guildname"] ?? "", ["guildmark"] = g?["guildmark"] ?? "", ["no_territory"] = g?["no_territory"] ?? 0 };
			}
			var me = Row(Acc, Rec(mode));
			me["hero_index"] = Hero((string)Acc["hero_share_seq"])?["hero_index"];
			return Ranked(Users().Where(u => !friends || IsFriend(u)).Select(u => Row(u, u["records"]?[mode])).Append(me), byLand);
		}

		// The account's row of a mode's ranking (its rank and per as the ranking shows them).
		JObject MyRank(string mode, string key = "point") => Players(mode, key).First(o => (string)o["user_seq"] == Uid);
	}
}
