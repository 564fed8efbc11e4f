// Stands in for the game's server: the other players (seed.json "users"), friends, hearts, visits, mentees and the community board.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterSocial()
		{
			On(r => new JObject { ["friends_info"] = new JArray(Friends().Select(FriendRow)), ["friend_delete_count"] = Get("friend_daily_delete_count") }, 238);
			On(r => new JObject { ["friends_info"] = new JArray(Users().Where(u => !IsFriend(u)).Select(FriendRow)) }, 239);
			On(r => { Ids("friends").Where(t => (string)t == r.S("friend_seq")).ToList().ForEach(t => t.Remove()); return new JObject { ["friend_delete_count"] = Add("friend_daily_delete_count", 1) }; }, 240);
			On(r => { if (User(r.S("friend_seq")) == null) return new JObject { ["result"] = 1 }; Ids("sent_requests").Add(r.S("friend_seq")); return null; }, 241);
			On(r => { Ids("friend_requests").Where(t => (string)t == r.S("friend_seq")).ToList().ForEach(t => t.Remove()); return null; }, 237);
			On(FriendAccept, 68);
			On(r => new JObject { ["friend_request"] = new JArray(Ids("friend_requests").Select(t => User((string)t)).Where(u => u != null).Select(u => { var o = FriendRow(u); o["accountid"] = u["user_seq"]; return o; })) }, 86);
			On(r => new JObject { ["search_friend"] = new JArray(Users().Where(u => ((string)u["nickname"]).Contains(r.S("search_text"), StringComparison.OrdinalIgnoreCase)).Select(FriendRow)) }, 66);
			On(SendHeart, 242);
			On(FriendVisit, 243);
			On(r => new JObject { ["inven_info"] = User(r.S("friend_seq"))?["heroes"] ?? new JArray() }, 91);
			On(FriendVisitItem, 92);
			On(r => new JObject { ["friends_info"] = new JArray(Friends().Select(FriendRow)) }, 116, 117);
			On(MentorRegister, 147);
			On(r => Done(() => { Move("applicants", "mentees", r.S("mentee_seq")); }), 148);
			On(r => Done(() => { Move("applicants", null, r.S("mentee_seq")); }), 149);
			On(r => Done(() => { Move("mentees", null, r.S("mentee_seq")); }), 153);
			// mentee_type asked: 1 mentees, 0 applicants; answered: 0 mentees, 1 applicants (MenteeInfo.MenteeType).
			On(r => r.I("mentee_type") == 1
				? new JObject { ["mentee_type"] = "0", ["mentee_list"] = new JArray(Ids("mentees").Select(t => new JObject { ["user_seq"] = t })) }
				: new JObject { ["mentee_type"] = "1", ["applicant_list"] = new JArray(Ids("applicants").Select(t => new JObject { ["user_seq"] = t })) }, 150);
			On(r => new JObject { ["mentee_type"] = r.I("mentee_type") == 1 ? "0" : "1", ["mentee_info"] = new JArray(r.Seq("mentee").Select(User).Where(u => u != null).Select(u =>
				new JObject { ["user_seq"] = u["user_seq"], ["nickname"] = u["nickname"], ["level"] = u["level"].ToString(), ["last_login_date"] = u["last_login_date"],
					["hero_index"] = u["hero_index"].ToString(), ["recv_cool_time"] = u["heart_recv_time"] })) }, 151);
			On(Board, 234);
		}

		// 1444 oneself, 718 no such player, 720 a mentor already.
		JObject MentorRegister(Req r)
		{
			string name = r.S("mentor_nickname");
			if (name == (string)Acc["nickname"])
				return new JObject { ["result"] = 1444 };
			if (!Users().Any(u => (string)u["nickname"] == name))
				return new JObject { ["result"] = 718 };
			if (Ids("mentor").Count > 0)
				return new JObject { ["result"] = 720 };
			Ids("mentor").Add(name);
			return null;
		}

		JObject Done(Action a)
		{
			a();
			return null;
		}

		JArray Ids(string key) => Arr(key);
		System.Collections.Generic.IEnumerable<JObject> Users() => Arr("users").OfType<JObject>();
		JObject User(string seq) => Find(Arr("users"), "user_seq", seq);
		// A kept player has this nickname (the sign-up and the shop's rename refuse it).
		bool NickTaken(string nick) => Users().Any(u => (string)u["nickname"] == nick);
		bool IsFriend(JObject u) => Ids("friends").Any(t => (string)t == (string)u["user_seq"]);
		System.Collections.Generic.IEnumerable<JObject> Friends() => Users().Where(IsFriend);

		void Move(string from, string to, string seq)
		{
			Ids(from).Where(t => (string)t == seq).ToList().ForEach(t => t.Remove());
			if (to != null && !Ids(to).Any(t => (string)t == seq))
				Ids(to).Add(seq);
		}

		// One row of friends_info (and of the other lists of players).
		JObject FriendRow(JObject u)
		{
			var h = (JObject)u["heroes"]?.FirstOrDefault() ?? new JObject();
			return new JObject
			{
				["friendid"] = u["user_seq"], ["friend_seq"] = u["user_seq"], ["user_seq"] = u["user_seq"], ["auth_seq"] = u["user_seq"], ["nickname"] = u["nickname"],
				["level"] = u["level"], ["lastgive"] = u["lastgive"] ?? "", ["hero_share_seq"] = h["hero_seq"], ["hero_seq"] = h["hero_seq"], ["hero_index"] = u["hero_index"],
				["grade"] = h["grade"] ?? 3, ["hero_level"] = h["level"] ?? 1, ["enchant"] = h["enchant"] ?? 0, ["transcend"] = h["transcend"] ?? 0,
				["last_login_date"] = u["last_login_date"], ["laststory"] = u["laststory"] ?? "", ["lastrelic"] = u["lastrelic"] ?? "",
				["champions_grade"] = u["champions_grade"] ?? 0, ["heart_recv_time"] = u["heart_recv_time"] ?? "", ["heart_use_time"] = u["lastgive"] ?? "",
				["story_use_time"] = u["laststory"] ?? "", ["relic_use_time"] = u["lastrelic"] ?? "",
				["medicine_attack_use"] = 0, ["medicine_defense_use"] = 0, ["medicine_hp_use"] = 0,
			};
		}

		JObject FriendAccept(Req r)
		{
			var u = User(r.S("friend_seq"));
			if (u == null)
				return new JObject { ["result"] = 1 };
			Move("friend_requests", "friends", r.S("friend_seq"));
			return new JObject { ["friends_info"] = new JArray(FriendRow(u)) };
		}

		// A heart sent: the sender gets one heart (the friend's gift back), once a day a friend.
		JObject SendHeart(Req r)
		{
			var u = User(r.S("friend_seq"));
			if (u == null)
				return new JObject { ["result"] = 1 };
			if (DateTime.TryParse((string)u["lastgive"], out var last) && last.Date == DateTime.Today)
				return new JObject { ["result"] = 1 };
			u["lastgive"] = Now;
			return new JObject { ["lastgive"] = u["lastgive"], ["heart"] = Add("heart", 1) };
		}

		JObject FriendVisit(Req r)
		{
			var u = User(r.S("friend_seq"));
			if (u == null)
				return new JObject { ["result"] = 1 };
			var heroes = (JArray)u["heroes"] ?? new JArray();
			return new JObject
			{
				["user_info"] = new JObject { ["nickname"] = u["nickname"], ["level"] = u["level"], ["exp"] = 0, ["hero_index"] = u["hero_index"],
					["champions_grade"] = u["champions_grade"] ?? 0, ["guild_seq"] = u["guild_seq"] ?? "", ["guild_name"] = u["guild_name"] ?? "" },
				["heroes"] = new JArray(heroes.Select((h, i) => { var o = (JObject)h.DeepClone(); o["slot"] = i; return o; })),
				["buff_info"] = new JArray(),
			};
		}

		// The friend's kept hero (hero_info: a list of one, as the client reads it) with the items and badges it wears (the user's "items", "badges");
		// each badge is named in hero_info by its kind (badge_type 0-5: champion, cure, guardian, magicalpowers, heaven, hell).
		JObject FriendVisitItem(Req r)
		{
			var u = User(r.S("friend_seq"));
			var h = (JObject)u?["heroes"]?.FirstOrDefault(x => (string)x["hero_seq"] == r.S("hero_seq"))?.DeepClone();
			if (h == null)
				return new JObject { ["result"] = 880 };
			var badges = (u["badges"] ?? new JArray()).Where(b => (string)b["hero_seq"] == r.S("hero_seq")).ToList();
			string[] kinds = { "champion", "cure", "guardian", "magicalpowers", "heaven", "hell" };
			badges.ForEach(b => h[kinds[(int)b["badge_type"]] + "_badge_index"] = b["badge_index"]);
			return new JObject { ["hero_info"] = new JArray(h), ["item_info"] = new JArray((u["items"] ?? new JArray()).Where(i => (string)i["hero_seq"] == r.S("hero_seq"))), ["badge_info"] = new JArray(badges) };
		}

		// board_type 1 hero, 2 guild; request_type 0 view, 1 register, 2 delete, 3 recommend.
		JObject Board(Req r)
		{
			var posts = Arr("board");
			string group = r.S("board_type") + ":" + r.S("group_index");
			switch (r.I("request_type"))
			{
			case 1:
				posts.Add(new JObject { ["group"] = group, ["post_seq"] = int.Parse(NewSeq()), ["user_seq"] = Uid, ["nickname"] = Acc["nickname"], ["level"] = Acc["level"],
					["guild_grade"] = 0, ["hero_index"] = 1001, ["body"] = r.S("body"), ["like_count"] = 0, ["is_best"] = 0 });
				return null;
			case 2:
				posts.Where(p => (string)p["post_seq"] == r.S("page") && (string)p["user_seq"] == Uid).ToList().ForEach(p => p.Remove());
				return null;
			case 3:
				var liked = Find(posts, "post_seq", r.S("page"));
				if (liked == null)
					return new JObject { ["result"] = 1 };
				liked["like_count"] = (int)liked["like_count"] + 1;
				return new JObject { ["like_count"] = liked["like_count"] };
			}
			var mine = posts.Where(p => (string)p["group"] == group).Reverse().ToList();
			int page = Math.Max(1, r.I("page"));
			return new JObject { ["max_page"] = Math.Max(1, (mine.Count + 9) / 10), ["posts"] = new JArray(mine.Skip((page - 1) * 10).Take(10)) };
		}
	}
}
