// Stands in for the game's server: the account's guild (seed.json "guild", with members), the other guilds, and the guild war lobby.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterGuild()
		{
			On(r => new JObject { ["guild_info"] = InGuild ? new JArray(GuildInfo(Obj("guild"))) : new JArray(), ["enter_guild"] = InGuild ? MemberSeqs(Obj("guild")) : new JArray() }, 98);
			On(r => { var g = AnyGuild(r.S("guild_seq")); return g == null ? new JObject { ["result"] = 1 } : new JObject { ["guild_info"] = new JArray(GuildInfo(g)), ["enter_guild"] = MemberSeqs(g) }; }, 244);
			On(GuildMembers, 106);
			On(GiveHeart, 245);
			On(JoinGuild, 246);
			On(r => Done(() => Members().Where(m => (string)m["user_seq"] == r.S("target_user_seq")).ToList().ForEach(m => m.Remove())), 247);
			On(CreateGuild, 28);
			On(r => SetGrade(r.S("select_user_seq"), 0), 30);
			On(r => SetGrade(r.S("select_user_seq"), 1), 31);
			On(r => SetGrade(r.S("select_user_seq"), 2), 32);
			// The guild left goes back among the other guilds.
			On(r => Done(() => { Members().Where(m => (string)m["user_seq"] == Uid).ToList().ForEach(m => m.Remove()); Acc["guild_seq"] = ""; Arr("other_guilds").Add(Obj("guild")); State["guild"] = new JObject(); }), 33);
			// The guilds of the land asked, by name (36) or all (155).
			On(r => new JObject { ["search_guild"] = new JArray(LandGuildRows(r).Where(g => ((string)g["guildname"]).Contains(r.S("guild_name"), StringComparison.OrdinalIgnoreCase))) }, 36);
			On(r => new JObject { ["search_guild_list"] = new JArray(LandGuildRows(r)) }, 155);
			On(r => { Obj("guild")["guildmessage"] = r.S("message"); return new JObject { ["gold"] = Get("gold") }; }, 105);
			On(PresentOpen, 83);
			On(r => new JObject { ["ready_count"] = 0, ["fortress_info"] = new JArray(), ["ally_fortress"] = new JArray(), ["ally_point"] = 0, ["enemy_fortress"] = new JArray() }, 177, 178);
			// The guild war's contribution list: each member with the points and the number of its own fights.
			On(r => new JObject { ["contribution_list"] = new JArray(Members().Select(m =>
			{
				var fights = History().Where(h => (string)h["user_seq"] == (string)m["user_seq"]).ToList();
				return new JObject { ["nickname"] = (string)m["user_seq"] == Uid ? Acc["nickname"] : m["nickname"], ["level"] = m["level"], ["membergrade"] = m["membergrade"],
					["contribution"] = fights.Sum(h => (int)h["get_point"]), ["play_count"] = fights.Count, ["champions_grade"] = m["champions_grade"] ?? 0, ["last_cl_rank"] = 0 };
			})) }, 183);
			// The guild war's log by page (req_page), 20 rows a page as the client counts them.
			On(r => { int page = Math.Max(1, r.I("req_page")); return new JObject { ["history"] = new JObject { ["show_page"] = page, ["total_count"] = History().Count,
				["history_list"] = new JArray(History().Skip((page - 1) * 20).Take(20)) } }; }, 184);
		}

		bool InGuild => (string)Acc["guild_seq"] != "";
		JArray Members() => (JArray)(Obj("guild")["members"] ?? (Obj("guild")["members"] = new JArray()));
		static JArray MemberSeqs(JObject g) => new JArray(((JArray)g["members"] ?? new JArray()).Select(m => new JObject { ["user_seq"] = m["user_seq"], ["memberaccountid"] = m["user_seq"] }));

		JObject AnyGuild(string seq) => (string)Obj("guild")["guild_seq"] == seq && seq != "" ? Obj("guild") : Find(Arr("other_guilds"), "guild_seq", seq);

		// A guild's info, with its week rank as the guild rankings give it (ranked: false for the rows that rank them).
		JObject GuildInfo(JObject g, bool ranked = true)
		{
			var o = (JObject)g.DeepClone();
			o.Remove("members");
			o["uid"] = g["guild_seq"];
			if (ranked)
				o["guildranking"] = GuildRows().FirstOrDefault(x => (string)x["guild_seq"] == (string)g["guild_seq"])?["rank"] ?? 0;
			return o;
		}

		// Every guild (the account's and the others) as a row of the guild lists, with its members counted and its points, ranked as the guild rankings rank them.
		List<JObject> GuildRows(bool byLand = false) => Ranked(Arr("other_guilds").Append(Obj("guild")).Where(g => (string)g["guild_seq"] != null).Select(g =>
		{
			var o = GuildInfo((JObject)g, false);
			int n = ((JArray)g["members"])?.Count ?? 0;
			o["count"] = o["member_count"] = n;
			o["point"] = g["gtdpoint"];
			return o;
		}), byLand);

		// The other guilds' rows (the account's guild left out), ranked once for all of them.
		IEnumerable<JObject> OtherGuildRows() => GuildRows().Where(o => Arr("other_guilds").Any(g => (string)g["guild_seq"] == (string)o["guild_seq"]));

		// The other guilds' rows of the land asked (no_territory; 0 or none: of every land).
		IEnumerable<JObject> LandGuildRows(Req r) => OtherGuildRows().Where(g => r.I("no_territory") == 0 || (int)g["no_territory"] == r.I("no_territory"));

		JObject GuildMembers(Req r)
		{
			var g = AnyGuild(r.S("guild_seq"));
			if (g == null)
				return new JObject { ["result"] = 1 };
			var asked = r.Seq("member");
			var rows = ((JArray)g["members"]).OfType<JObject>().Where(m => asked.Count == 0 || asked.Contains((string)m["user_seq"])).Select(m =>
			{
				var o = (JObject)m.DeepClone();
				o["memberaccountid"] = m["user_seq"];
				if ((string)m["user_seq"] == Uid)
					o["nickname"] = Acc["nickname"];
				o["membername"] = o["nickname"];
				o["memberlevel"] = m["level"];
				return o;
			});
			return new JObject { ["members"] = new JArray(rows) };
		}

		JObject SetGrade(string seq, int grade)
		{
			var m = Find(Members(), "user_seq", seq);
			if (m == null)
				return new JObject { ["result"] = 1051 };
			if (grade == 0)
				foreach (var x in Members().Where(x => (int)x["membergrade"] == 0))
					x["membergrade"] = 2;
			m["membergrade"] = grade;
			return null;
		}

		// donation_type: 1 one heart, 2 ten, 3 twenty, 4 ten, 5 fifty, 6 a hundred.
		JObject GiveHeart(Req r)
		{
			int n = r.I("donation_type") switch { 1 => 1, 2 => 10, 3 => 20, 4 => 10, 5 => 50, 6 => 100, _ => 1 };
			if (!InGuild || Get("heart") < n)
				return new JObject { ["result"] = 1 };
			Add("heart", -n);
			var g = Obj("guild");
			g["guildheart"] = (int)g["guildheart"] + n;
			var me = Find(Members(), "user_seq", Uid);
			if (me != null)
			{
				me["heartdonation"] = (int)me["heartdonation"] + n;
				me["guild_sub_heart_cool_time"] = Now;
				me["donation_type"] = r.I("donation_type");
			}
			return new JObject { ["heart"] = Get("heart"), ["give_time"] = Now, ["give_heart_count"] = (int?)me?["heartdonation"] ?? n, ["guild_heart"] = g["guildheart"] };
		}

		// Joining another guild: it becomes the account's guild when it takes members automatically.
		JObject JoinGuild(Req r)
		{
			var g = Find(Arr("other_guilds"), "guild_seq", r.S("guild_seq"));
			if (g == null || InGuild)
				return new JObject { ["result"] = 1 };
			if ((int)g["is_auto"] != 1)
				return new JObject { ["joined"] = 0 };
			g.Remove();
			if (Obj("guild")["guild_seq"] != null)
				Arr("other_guilds").Add(Obj("guild"));
			State["guild"] = g;
			Members().Add(Me(2));
			Acc["guild_seq"] = g["guild_seq"];
			return new JObject { ["joined"] = 1 };
		}

		JObject Me(int grade) => new JObject
		{
			["user_seq"] = Uid, ["nickname"] = Acc["nickname"], ["level"] = Acc["level"], ["membergrade"] = grade, ["heartdonation"] = 0, ["lastjoin"] = Now,
			["gtdpoint"] = "0", ["guild_tower_count"] = 0, ["hero_share_seq"] = Acc["hero_share_seq"], ["hero_index"] = 1001, ["hero_grade"] = 3, ["hero_level"] = 1,
			["hero_enchant"] = 0, ["champions_grade"] = 0, ["transcend"] = 0, ["guild_sub_heart_cool_time"] = "", ["donation_type"] = 0,
		};

		JObject CreateGuild(Req r)
		{
			if (InGuild)
				return new JObject { ["result"] = 1042 };
			if (Arr("other_guilds").Append(Obj("guild")).Any(g => (string)g["guildname"] == r.S("guild_name")))
				return new JObject { ["result"] = 887 };
			if (Get("gold") < 50000)
				return new JObject { ["result"] = 1043 };
			Add("gold", -50000);
			if (Obj("guild")["guild_seq"] != null)
				Arr("other_guilds").Add(Obj("guild"));
			var g = new JObject
			{
				["guild_seq"] = NewSeq(), ["guildname"] = r.S("guild_name"), ["guildmark"] = r.S("guild_mark"), ["guildheart"] = 0, ["guildmessage"] = r.S("guild_message"),
				["gtdpoint"] = 0, ["trophy1"] = 0, ["trophy2"] = 0, ["trophy3"] = 0, ["trophy4"] = 0, ["trophy5"] = 0, ["trophy6"] = 0, ["guildgrade"] = 1, ["guildranking"] = 0,
				["max_member"] = 20, ["max_guild_raid_count"] = 3, ["is_auto"] = 1, ["no_territory"] = 0, ["last_no_territory"] = 0, ["territory_select_time"] = "",
				["board_message"] = "", ["members"] = new JArray(),
			};
			State["guild"] = g;
			Members().Add(Me(0));
			Acc["guild_seq"] = g["guild_seq"];
			return new JObject { ["guild_make"] = new JArray(GuildInfo(g)) };
		}

		// The guild present: 10 guild hearts for a fixed 1000 gold (present_info type 9 = ItemRes.EItemType.Gold), once a day.
		JObject PresentOpen(Req r)
		{
			if (!InGuild)
				return new JObject { ["result"] = 1114 };
			if ((int)Obj("guild")["guildheart"] < 10)
				return new JObject { ["result"] = 889 };
			if (DateTime.TryParse((string)Acc["guild_present_valid_time"], out var valid) && valid > DateTime.Now)
				return new JObject { ["result"] = 1116 };
			Obj("guild")["guildheart"] = (int)Obj("guild")["guildheart"] - 10;
			Acc["guild_present_valid_time"] = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
			return new JObject
			{
				["guild_present_valid_time"] = Acc["guild_present_valid_time"], ["guild_heart"] = Obj("guild")["guildheart"],
				["present_info"] = new JObject { ["type"] = 9, ["gold"] = Add("gold", 1000) },
			};
		}
	}
}
