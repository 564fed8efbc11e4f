// Stands in for the game's server, which is not rebuilt: an HTTP server on 127.0.0.1 that answers every packet_type of the client's protocols from one guest account kept in memory (seeded from seed.json), and the chat relay.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	// The form fields of one request.
	public class Req
	{
		readonly Dictionary<string, string> f;
		public Req(Dictionary<string, string> fields) { f = fields; }
		public string S(string key) => f.TryGetValue(key, out var v) ? v : "";
		public int I(string key) => int.TryParse(S(key), out var v) ? v : 0;
		// The values of key1, key2, ... (or key_1 ...) that are not empty.
		public List<string> Seq(string prefix, int from = 1, int to = 100) =>
			Enumerable.Range(from, to - from + 1).Select(i => S(prefix + i)).Where(v => v != "").ToList();
	}

	public partial class Server
	{
		static readonly bool Log = Environment.GetEnvironmentVariable("GAMESERVER_LOG") == "1";
		readonly Dictionary<string, Func<Req, JObject>> handlers = new Dictionary<string, Func<Req, JObject>>();
		readonly HttpListener listener = new HttpListener();
		readonly Chat chat;
		public readonly int Port, ChatPort;
		public readonly JObject State;

		public Server(int port, int chatPort = 0, string seedPath = null)
		{
			Port = port;
			State = JObject.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
			ChatPort = chatPort > 0 ? chatPort : port + 1;
			chat = new Chat(ChatPort);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			RegisterAccount();
			RegisterHeroes();
			RegisterItems();
			RegisterShop();
			RegisterSocial();
			RegisterGuild();
			RegisterModes();
		}

		public Server Start()
		{
			listener.Start();
			chat.Start();
			new Thread(Loop) { IsBackground = true }.Start();
			return this;
		}

		public void Stop()
		{
			chat.Stop();
			listener.Close();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(c));
			}
		}

		void Serve(HttpListenerContext c)
		{
			try
			{
				string body;
				using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
					body = r.ReadToEnd();
				byte[] bytes = Encoding.UTF8.GetBytes(Handle(ParseForm(c.Request.Url.Query.TrimStart('?') + "&" + body)));
				c.Response.ContentType = "application/json; charset=utf-8";
				c.Response.ContentLength64 = bytes.Length;
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e.Message);
				try { c.Response.Abort(); } catch (Exception) { }
			}
		}

		static Dictionary<string, string> ParseForm(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
			}
			return form;
		}

		static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

		// Answers one request (the form's fields) with the JSON text the client reads.
		public string Handle(Dictionary<string, string> form)
		{
			var req = new Req(form);
			string type = req.S("packet_type");
			JObject ack;
			lock (State)
			{
				if (handlers.TryGetValue(type, out var h))
					ack = h(req) ?? new JObject();
				else
				{
					Console.Error.WriteLine("GameServer: no answer written for packet_type " + type);
					ack = new JObject();
				}
			}
			if (ack["result"] == null)
				ack.AddFirst(new JProperty("result", 0));
			string text = ack.ToString(Formatting.None);
			if (Log)
				Console.Error.WriteLine("GameServer " + type + " " + JsonConvert.SerializeObject(form) + " -> " + text);
			return text;
		}

		void On(Func<Req, JObject> h, params int[] types)
		{
			foreach (int t in types)
				handlers[t.ToString()] = h;
		}

		// State helpers
		JObject Acc => (JObject)State["account"];
		JArray Arr(string key) => (JArray)(State[key] ?? (State[key] = new JArray()));
		JObject Obj(string key) => (JObject)(State[key] ?? (State[key] = new JObject()));
		// The server's clock: the machine's, or the time that the state holds (a clock that stands).
		string Now => (string)State["time"] ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		string Uid => (string)Acc["user_seq"];

		string NewSeq()
		{
			long n = (long)State["next_seq"] + 1;
			State["next_seq"] = n;
			return n.ToString();
		}

		long Get(string key) => (long?)Acc[key] ?? 0;

		long Add(string key, long n)
		{
			long v = Math.Max(0, Get(key) + n);
			Acc[key] = v;
			return v;
		}

		static JObject Find(JArray list, string key, string value) =>
			list.OfType<JObject>().FirstOrDefault(o => (string)o[key] == value && !string.IsNullOrEmpty(value));

		JObject Hero(string seq) => Find(Arr("heroes"), "hero_seq", seq);
		JObject Item(string seq) => Find(Arr("items"), "item_seq", seq);
		JObject Badge(string seq) => Find(Arr("badges"), "badge_index", seq);

		JObject NewHero(int resId, int grade = 3)
		{
			var h = new JObject
			{
				["hero_seq"] = NewSeq(), ["hero_index"] = resId, ["type"] = "0", ["level"] = 1, ["grade"] = grade,
				["enchant"] = 0, ["enchant_point"] = 0, ["reinforce_count"] = 0, ["exp"] = 0, ["transcend"] = 0,
				["weapon_seq"] = "", ["armor_seq"] = "", ["accessory_seq"] = "", ["make_time"] = Now,
				["skill_index"] = 0, ["skill_point"] = 0, ["skill_index_2"] = 0, ["skill_point_2"] = 0, ["rebirth_count"] = 0,
				["medicine_attack_use"] = 0, ["medicine_defense_use"] = 0, ["medicine_hp_use"] = 0,
				["immortal_change_time"] = "", ["feature_skill_1"] = 0, ["feature_skill_2"] = 0, ["costume_index"] = 0,
			};
			Arr("heroes").Add(h);
			Book(resId);
			return h;
		}

		// Equipment: item ResIDs 201 weapon, 202 armor, 203 accessory (ItemRes); slot = Itemable.EEquipSlot.
		JObject NewItem(int resId, int grade = 2)
		{
			var i = new JObject
			{
				["item_seq"] = NewSeq(), ["item_index"] = resId, ["grade"] = grade, ["enchant"] = 0, ["enchant_point"] = 0,
				["reinforce_count"] = 0, ["slot"] = Math.Clamp(resId - 201, 0, 2), ["is_equip"] = 0, ["transcend_value"] = 0,
				["stat1"] = "10", ["stat2"] = "5", ["hero_seq"] = "",
			};
			Arr("items").Add(i);
			return i;
		}

		// Badges: ResIDs 301 (badge_type 0, champion) and 302 (1, cure).
		JObject NewBadge(int resId, int grade = 1)
		{
			var b = new JObject
			{
				["badge_index"] = NewSeq(), ["item_index"] = resId, ["grade"] = grade, ["is_equip"] = 0,
				["badge_type"] = Math.Clamp(resId - 301, 0, 5), ["stat1"] = "3", ["stat_type1"] = 1, ["stat_grade1"] = 0, ["hero_seq"] = "",
			};
			Arr("badges").Add(b);
			return b;
		}

		void Book(int resId)
		{
			if (Find(Arr("book"), "hero_index", resId.ToString()) == null)
				Arr("book").Add(new JObject { ["hero_index"] = resId, ["master"] = 0 });
		}

		// Removes a hero with what it wears; the answer gets remove_*/delete_* keys named by prefix.
		void RemoveHero(string seq, JObject ack, string prefix = "remove_", bool badges = true)
		{
			var h = Hero(seq);
			if (h == null)
				return;
			h.Remove();
			ack[prefix + "hero_seq"] = seq;
			foreach (var part in new[] { "weapon", "armor", "accessory" })
			{
				string s = (string)h[part + "_seq"];
				Item(s)?.Remove();
				ack[prefix + part + "_seq"] = s;
			}
			int n = 1;
			foreach (var b in Arr("badges").OfType<JObject>().Where(b => (string)b["hero_seq"] == seq).ToList())
			{
				b.Remove();
				if (badges)
					ack[prefix + "badge_index_" + n++] = b["badge_index"];
			}
			foreach (var d in Arr("deck").OfType<JObject>().Where(d => (string)d["hero_seq"] == seq).ToList())
				d.Remove();
		}

		// A hero as a battle slot (friend, opponent, guild member): its items and badges inline.
		JObject SlotHero(JObject h, int slot)
		{
			var o = (JObject)h.DeepClone();
			o["slot"] = slot;
			string seq = (string)h["hero_seq"];
			o["item"] = o["items"] = o["item_list"] = new JArray(Arr("items").Where(i => (string)i["hero_seq"] == seq));
			o["badge"] = o["badges"] = o["badge_list"] = new JArray(Arr("badges").Where(b => (string)b["hero_seq"] == seq));
			return o;
		}

		// Heroes in a party of the deck (0 its first), or the first heroes when the party is empty.
		List<JObject> PartyHeroes(int party = 0)
		{
			var seqs = Arr("deck").Where(d => (int)d["party"] == party).OrderBy(d => (int)d["slot"]).Select(d => (string)d["hero_seq"]);
			var list = seqs.Select(Hero).Where(h => h != null).ToList();
			return list.Count > 0 ? list : Arr("heroes").OfType<JObject>().Take(4).ToList();
		}

		// Adds an item of ItemRes index resId (amount) to the account: currency, hero, equipment or badge.
		// Returns the insert_items element the client reads.
		JObject Grant(int resId, int amount = 1)
		{
			var o = new JObject { ["item_index"] = resId, ["add_amount"] = amount, ["grade"] = 1, ["item_seq"] = "", ["message_send"] = 0 };
			string key = resId switch { 1 => "gold", 2 => "crystal", 3 => "heart", 4 => "game_key", 5 => "hammer", 6 => "relic_explore_magic_meal_count",
				7 => "relic_ticket", 8 => "honor_point", 9 => "rune", 401 => "medicine_attack", 402 => "medicine_defense", 403 => "medicine_hp",
				411 => "potion_s", 412 => "potion_m", 413 => "potion_b", 421 => "defence_stone", 422 => "melee_stone", 423 => "ranged_stone",
				424 => "heal_stone", 30643 => "choose_ticket", 30642 => "exchange_ticket", _ => null };
			if (key != null)
				o["remain_amount"] = Add(key, amount).ToString();
			else if (resId >= 101 && resId <= 106)
			{
				var h = NewHero(resId == 106 ? 1011 : 1000 + resId - 100);
				o["item_seq"] = h["hero_seq"];
				o["grade"] = h["grade"];
				o["hero_seq"] = h["hero_seq"];
			}
			else if (resId >= 201 && resId <= 203)
			{
				var i = NewItem(resId);
				o["item_seq"] = i["item_seq"];
				o["grade"] = i["grade"];
				o["stat1"] = i["stat1"];
				o["stat2"] = i["stat2"];
			}
			else if (resId == 301 || resId == 302)
			{
				var b = NewBadge(resId);
				o["item_seq"] = b["badge_index"];
				o["badge_type"] = b["badge_type"];
			}
			return o;
		}

		// The amount of an item of ItemRes index resId, as the client's table names it.
		static int ItemAmount(int resId) => (int?)Table("ItemRes").FirstOrDefault(i => (string)i["sItemID"] == resId.ToString())?["Amount"] ?? 1;

		// Account exp: 100 × level per level.
		void AddExp(long exp)
		{
			long e = Add("exp", exp), lv = Get("level");
			while (e >= lv * 100)
			{
				e -= lv * 100;
				lv++;
			}
			Acc["exp"] = e;
			Acc["level"] = lv;
		}

		// Hero exp: 50 × level per level, up to level 30.
		void AddHeroExp(JObject h, long exp)
		{
			// Exp is the total: a level L is reached at 100 (L-1)^2 (immortal warriors, grade 11+: 300 (L-1)^2), up to level 30 (40 above grade 3).
			long step = (int)h["grade"] >= 11 ? 300 : 100, lv = (long)h["level"], e = Math.Max((long)h["exp"], step * (lv - 1) * (lv - 1)) + exp;
			while (lv < ((int)h["grade"] <= 3 ? 30 : 40) && e >= step * lv * lv)
				lv++;
			h["exp"] = e;
			h["level"] = lv;
		}
	}
}
