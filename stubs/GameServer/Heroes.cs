// Stands in for the game's server: the hero inventory, the deck, and what is done to heroes (enchant, transcend, combine, sell...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterHeroes()
		{
			On(r => new JObject { ["hero_list"] = new JArray(Arr("heroes").Select(h => new JObject { ["hero_seq"] = h["hero_seq"] })) }, 141);
			On(r => new JObject { ["load_hero_inventory"] = new JArray(r.Seq("hero").Select(Hero).Where(h => h != null)) }, 142);
			// The immortal warriors of the tables, and how many of them the account has.
			On(r => { var all = Immortals().ToList(); return new JObject { ["load_pictorialbook"] = Arr("book"), ["cur_immortal_count"] = all.Count(i => Arr("heroes").Any(h => (int)h["hero_index"] == i)), ["max_immortal_count"] = all.Count }; }, 56);
			On(r => Party(r, () => { LeaveSlot(r.I("party"), r.I("slot")); LeaveHero(r.S("hero_seq"), r.I("party")); Arr("deck").Add(new JObject { ["hero_seq"] = r.S("hero_seq"), ["party"] = r.I("party"), ["slot"] = r.I("slot") }); }), 25);
			On(r => Party(r, () => LeaveSlot(r.I("party"), r.I("slot"))), 26);
			On(r => Party(r, () => { foreach (var d in Arr("deck").Where(d => (string)d["hero_seq"] == r.S("hero_seq")).ToList()) d.Remove(); }), 42);
			On(r => Party(r, () =>
			{
				foreach (var d in Arr("deck").Where(d => (int)d["party"] == r.I("party")))
					d["slot"] = (int)d["slot"] == r.I("from_slot") ? r.I("to_slot") : (int)d["slot"] == r.I("to_slot") ? r.I("from_slot") : (int)d["slot"];
			}), 44);
			On(HeroEnchant, 14);
			On(r => HeroTranscend(r, ""), 15);
			On(r => HeroTranscend(r, "2nd"), 140);
			On(HeroDivide, 16);
			On(HeroSell, 17);
			On(HeroCombine, 45);
			On(HeroCombineSelected, 46);
			On(HeroCombineOpen, 154);
			On(r => new JObject { ["share_hero_seq"] = (string)(Acc["hero_share_seq"] = r.S("hero_seq")) }, 47);
			On(HeroResurrect, 136);
			On(MedicineDivide, 158);
			On(MedicineUse, 159);
			On(HeroChangeExp, 5003);
			On(UpdateExpPotion, 191);
			On(ImmortalWarrior, 163);
			On(ImmortalReward, 164);
			On(ImmortalReinforce, 174);
			// The immortal warriors (ResCreature) an immortal warrior can change into: the others.
			On(r => new JObject { ["hero_list"] = new JArray(Immortals().Where(i => i != r.I("hero_index")).Select(i => new JObject { ["hero_index"] = i })) }, 200);
			On(ImmortalChange, 201);
			On(HeroCostume, 176);
			On(SkillEnchant, 126);
			On(r => new JObject { ["pay_charge_fee"] = new JObject(), ["crystal"] = Get("crystal"), ["gold"] = Get("gold"), ["skill_index"] = 0 }, 146);
		}

		JObject Party(Req r, Action change)
		{
			change();
			return new JObject { ["load_hero_deck"] = Arr("deck") };
		}

		void LeaveSlot(int party, int slot)
		{
			foreach (var d in Arr("deck").Where(d => (int)d["party"] == party && (int)d["slot"] == slot).ToList())
				d.Remove();
		}

		void LeaveHero(string seq, int party)
		{
			foreach (var d in Arr("deck").Where(d => (int)d["party"] == party && (string)d["hero_seq"] == seq).ToList())
				d.Remove();
		}

		// A material at a time, as the client reckons it: the chance of one step (10000 is sure) is the material's rate in the game's table
		// (ResHeroEnchantRule, by the hero's grade and the material's grade and type; none: 0), the rebirths (5 at most) and the hero's
		// enchant points; a success spends the points, a failure adds the material's (reinforce_count, the gauge the client adds to the rates, is kept).
		// While the account's tutorial is at its enchant step (PopupUI_Tutorial.eTutorialStep.HeroEnchant, 5), it succeeds, as the client counts it.
		JObject HeroEnchant(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			var m = Hero(r.S("material_seq"));
			var rule = Table("ResHeroEnchantRule").FirstOrDefault(e => (int)e["TargetGrade"] == (int)h["grade"] && (int)e["MaterialGrade"] == (int)m["grade"] && (int)e["MaterialType"] == (int)m["type"]);
			bool success = (string)Acc["tutorial_step"] == "5" || rng.Next(10000) < ((int?)rule?["Rate"] ?? 0) + Math.Min(5, (int)h["rebirth_count"]) + (int)h["enchant_point"];
			h["enchant_point"] = success ? 0 : (int)h["enchant_point"] + ((int?)rule?["Point"] ?? 0);
			var ack = new JObject { ["is_success"] = success ? "true" : "false" };
			RemoveHero(r.S("material_seq"), ack, "delete_", false);
			// The client's price rule: a price by grade (grade 7's from the 2nd transcend) times the enchant step (at least 1).
			int[] price = { 200, 400, 800, 1600, 3200, 6400, 10000, 15000, 20000, 30000, 40000, 50000 };
			Add("gold", -price[((int)h["transcend"] >= 2 ? 7 : Math.Clamp((int)h["grade"], 1, 12)) - 1] * Math.Max(1, (int)h["enchant"]));
			h["enchant"] = (int)h["enchant"] + (success ? 1 : 0);
			ack["user_gold"] = Get("gold");
			ack["hero_enchant"] = h["enchant"];
			ack["hero_enchant_point"] = h["enchant_point"];
			ack["hero_reinforce_count"] = h["reinforce_count"];
			return ack;
		}

		JObject HeroTranscend(Req r, string kind)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			var ack = new JObject();
			RemoveHero(r.S("material_seq"), ack);
			h["transcend"] = (int)h["transcend"] + 1;
			ack["transcend_hero_seq"] = h["hero_seq"];
			ack["transcend_value"] = h["transcend"].ToString();
			ack["transcend_hero_enchant"] = h["enchant"].ToString();
			ack["transcend_hero_enchant_point"] = h["enchant_point"];
			ack["transcend_hero_enchant_exp"] = h["exp"];
			ack["transcend_hero_enchant_level"] = h["level"];
			return ack;
		}

		// A hero divided gives back a level-1 hero of the same kind.
		JObject HeroDivide(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			var ack = new JObject();
			RemoveHero(r.S("hero_seq"), ack);
			var n = NewHero((int)h["hero_index"], Math.Max(1, (int)h["grade"] - 1));
			ack["insert_heros"] = new JArray(n);
			return ack;
		}

		JObject HeroSell(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			var ack = new JObject();
			RemoveHero(r.S("hero_seq"), ack);
			// The client's price rule: a base price by grade, 10% more an enchant step, 10 a level.
			int[] price = { 100, 200, 400, 800, 1600, 3200, 6400, 10000, 15000, 20000, 30000, 40000 };
			ack["gold"] = Add("gold", (int)(price[Math.Clamp((int)h["grade"], 1, 12) - 1] * (1 + (int)h["enchant"] * 0.1f) + (int)h["level"] * 10));
			return ack;
		}

		// The heroes of a grade (ResCreature's characters): what a combine offers.
		static List<int> HeroesOfGrade(int grade) => Table("ResCreature").Where(c => (string)c["CharType"] == "Character" && int.Parse(Creature(c, c["encyptedGrade"])) == grade)
			.Select(c => int.Parse(Decrypt((string)c["encryptedIndex"]))).ToList();

		// Two heroes of a grade offer two heroes of the grade above, drawn from the table (the combine screen takes its grade from the offers:
		// ResHeroPlusOpenInfo's CombineGrade 2-7, 6 for the free choice of grade-5 heroes). The grade and the opens counted as the screen counts them
		// (evolution_count, 1 at the offers) are kept for the third offer and the choice.
		JObject HeroCombine(Req r)
		{
			int grade = ((int?)Hero(r.S("hero_seq"))?["grade"] ?? 0) + 1;
			var pool = HeroesOfGrade(grade).OrderBy(i => rng.Next()).ToList();
			if (pool.Count == 0)
				return new JObject { ["result"] = 1 };
			State["combine_grade"] = grade;
			Acc["evolution_count"] = 1;
			var ack = new JObject { ["reward_hero_index1"] = pool[0].ToString(), ["reward_hero_index2"] = pool[1 % pool.Count].ToString() };
			int n = 1;
			foreach (var seq in new[] { r.S("hero_seq"), r.S("material_seq") })
			{
				var tmp = new JObject();
				RemoveHero(seq, tmp);
				ack["remove_hero_seq" + n] = tmp["remove_hero_seq"];
				ack["remove_hero_weapon" + n] = tmp["remove_weapon_seq"];
				ack["remove_hero_armor" + n] = tmp["remove_armor_seq"];
				ack["remove_hero_accessory" + n++] = tmp["remove_accessory_seq"];
			}
			ack["evolution_point"] = Add("evolution_point", 1).ToString();
			return ack;
		}

		// type 1: the third offer, a hero of the combine's grade for the price the screen shows (ResHeroPlusOpenInfo: the last row of that grade
		// whose Repeat the next open reaches); type 2: the free choice of hero_index, for the combine points.
		JObject HeroCombineOpen(Req r)
		{
			int grade = (int?)State["combine_grade"] ?? 0;
			var pool = HeroesOfGrade(grade);
			var row = Table("ResHeroPlusOpenInfo").LastOrDefault(t => (int)t["CombineGrade"] == grade && (int)t["Repeat"] <= Get("evolution_count") + 1);
			string cost = (string)row?["ConsumeType"] == "CType_Crystal" ? "crystal" : "gold";
			int price = (int?)row?["NeedsPrice"] ?? 0, index = r.I("hero_index");
			if (r.I("type") == 2)
				Acc["evolution_point"] = 0;
			else if (pool.Count == 0 || Get(cost) < price)
				return new JObject { ["result"] = cost == "crystal" ? 1150 : 1 };
			else
			{
				Add(cost, -price);
				Add("evolution_count", 1);
				index = pool[rng.Next(pool.Count)];
			}
			return new JObject { ["hero_index"] = index, ["crystal"] = Get("crystal"), ["gold"] = Get("gold"), ["heart"] = Get("heart"), ["evloution_point"] = Get("evolution_point"), ["evloution_count"] = Get("evolution_count") };
		}

		// The chosen offer, of the combine's grade.
		JObject HeroCombineSelected(Req r)
		{
			var h = NewHero(r.I("hero_index") > 0 ? r.I("hero_index") : 1005, (int?)State["combine_grade"] ?? 4);
			return new JObject
			{
				["reward_hero_seq"] = h["hero_seq"], ["reward_hero_index"] = h["hero_index"].ToString(), ["reward_hero_type"] = h["type"],
				["reward_hero_transcend"] = 0, ["reward_hero_level"] = "1", ["reward_hero_grade"] = h["grade"].ToString(), ["reward_hero_enchant"] = "0",
				["reward_hero_make_time"] = h["make_time"],
			};
		}

		JObject HeroResurrect(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			h["rebirth_count"] = (int)h["rebirth_count"] + 1;
			return new JObject { ["hero_seq"] = h["hero_seq"], ["hero_index"] = h["hero_index"], ["rebirth_count"] = h["rebirth_count"], ["transcend"] = h["transcend"] };
		}

		// Each divided hero gives one potion of each kind.
		JObject MedicineDivide(Req r)
		{
			if (Hero(r.S("hero_seq")) == null)
				return new JObject { ["result"] = 1 };
			RemoveHero(r.S("hero_seq"), new JObject());
			return new JObject
			{
				["remove_hero_seq"] = r.S("hero_seq"), ["medicine_attack"] = 1, ["medicine_defense"] = 1, ["medicine_hp"] = 1,
				["medicine_attack_added"] = Add("medicine_attack", 1), ["medicine_defense_added"] = Add("medicine_defense", 1), ["medicine_hp_added"] = Add("medicine_hp", 1),
			};
		}

		// medicine_type: HeroInfo.EMedicineType 0 attack, 1 defense, 2 hp.
		JObject MedicineUse(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			string kind = r.I("medicine_type") switch { 0 => "attack", 1 => "defense", _ => "hp" };
			if (h == null || Get("medicine_" + kind) <= 0)
				return new JObject { ["result"] = 1 };
			Add("medicine_" + kind, -1);
			h["medicine_" + kind + "_use"] = (int)h["medicine_" + kind + "_use"] + 1;
			return new JObject
			{
				["hero_seq"] = h["hero_seq"], ["medicine_type"] = r.I("medicine_type"),
				["hero_medicine_attack"] = h["medicine_attack_use"], ["hero_medicine_defense"] = h["medicine_defense_use"], ["hero_medicine_hp"] = h["medicine_hp_use"],
				["user_medicine_attack"] = Get("medicine_attack"), ["user_medicine_defense"] = Get("medicine_defense"), ["user_medicine_hp"] = Get("medicine_hp"),
			};
		}

		// Exp exchange (경험치 교환): the two heroes trade their levels and exp.
		JObject HeroChangeExp(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			var m = Hero(r.S("material_seq"));
			if (h == null || m == null)
				return new JObject { ["result"] = 1 };
			(h["level"], m["level"], h["exp"], m["exp"]) = (m["level"], h["level"], m["exp"], h["exp"]);
			return new JObject { ["target_level"] = h["level"], ["target_exp"] = h["exp"], ["hero_level"] = m["level"], ["hero_exp"] = m["exp"] };
		}

		// Potions: small 100, middle 500, big 2000 exp.
		JObject UpdateExpPotion(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			int b = Math.Min(r.I("big_potion"), (int)Get("potion_b")), m = Math.Min(r.I("mid_potion"), (int)Get("potion_m")), s = Math.Min(r.I("sml_potion"), (int)Get("potion_s"));
			Add("potion_b", -b);
			Add("potion_m", -m);
			Add("potion_s", -s);
			AddHeroExp(h, b * 2000 + m * 500 + s * 100);
			return new JObject { ["hero_level"] = h["level"], ["hero_exp"] = h["exp"], ["potion_b"] = Get("potion_b"), ["potion_m"] = Get("potion_m"), ["potion_s"] = Get("potion_s") };
		}

		// The game's tables (src/Resources/Tables) as the client reads them: values AES-128 (CBC) under the client's keys, base64.
		static JArray Table(string name) => JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Tables", name + ".json")));

		static string Decrypt(string text, string key = "kingsroad#aes128")
		{
			if (string.IsNullOrEmpty(text))
				return "";
			byte[] cipher = Convert.FromBase64String(text);
			using (var aes = Aes.Create())
				return Encoding.UTF8.GetString(aes.CreateDecryptor(Key16(key), Key16("kr!iv@0123456789")).TransformFinalBlock(cipher, 0, cipher.Length));
		}

		static byte[] Key16(string key)
		{
			var bytes = new byte[16];
			var src = Encoding.UTF8.GetBytes(key);
			Array.Copy(src, bytes, Math.Min(src.Length, 16));
			return bytes;
		}

		// A ResCreature value under its row's key; the immortal warriors are the creatures of grade 11 and more.
		static string Creature(JToken c, JToken value) => Decrypt((string)value, "234#$%6" + c["encryptedIndex"] + "%#$kljig");
		static IEnumerable<int> Immortals() => Table("ResCreature").Where(c => int.Parse(Creature(c, c["encyptedGrade"])) >= 11).Select(c => int.Parse(Decrypt((string)c["encryptedIndex"])));

		// A creature's first skill (ResCreature): what a hero hands on to an immortal warrior; 0 when it has none.
		static int FirstSkill(JToken h) => Table("ResCreature").Where(c => Decrypt((string)c["encryptedIndex"]) == (string)h["hero_index"])
			.Select(c => int.TryParse(Creature(c, c["encryptedSkills"][0]), out int s) ? s : 0).FirstOrDefault();

		// The column (1-5) of the hero's relic skill in the first of its ResSkillTree rows that holds it (an empty column holds 0), as the client finds it; 0 when none.
		static int RelicColumn(JToken h) => Table("ResSkillTree").Where(t => Decrypt((string)t["encryptedHeroIndex"]) == (string)h["hero_index"])
			.Select(t => Enumerable.Range(1, 5).FirstOrDefault(i => (int.TryParse(Decrypt((string)t["encryptedSkillIndex0" + i]), out int s) ? s : 0) == (int)h["skill_index"]))
			.FirstOrDefault(i => i > 0);

		// Immortal warrior: both heroes are used up; the immortal warriors to choose from are the table's; the first skills of the two heroes
		// become the immortal's two feature skills, and the base hero's relic skills stay with it (kept until the choice).
		JObject ImmortalWarrior(Req r)
		{
			var h = Hero(r.S("base_hero_seq"));
			var m = Hero(r.S("material_hero_seq"));
			if (h == null || m == null)
				return new JObject { ["result"] = 1 };
			RemoveHero(r.S("material_hero_seq"), new JObject());
			RemoveHero(r.S("base_hero_seq"), new JObject());
			h["feature_skill_1"] = FirstSkill(h);
			h["feature_skill_2"] = FirstSkill(m);
			h["immortal_warrior_list"] = new JArray(Immortals());
			State["immortal"] = h;
			return new JObject
			{
				["base_hero_seq"] = h["hero_seq"], ["material_hero_seq"] = m["hero_seq"], ["relic_skill_index"] = RelicColumn(h),
				["feature_skill_1"] = h["feature_skill_1"], ["feature_skill_2"] = h["feature_skill_2"], ["immortal_warrior_list"] = h["immortal_warrior_list"],
			};
		}

		JObject ImmortalReward(Req r)
		{
			var b = (JObject)State["immortal"];
			if (b == null || !b["immortal_warrior_list"].Any(i => (string)i == r.S("choice_index")))
				return new JObject { ["result"] = 1 };
			State.Remove("immortal");
			var h = NewHero(r.I("choice_index"), 11);
			foreach (var k in new[] { "skill_index", "skill_point", "skill_index_2", "skill_point_2", "feature_skill_1", "feature_skill_2" })
				h[k] = b[k];
			var ack = new JObject();
			foreach (var (k, v) in new[] { ("hero_seq", h["hero_seq"]), ("hero_index", h["hero_index"]), ("hero_type", h["type"]), ("hero_level", h["level"]),
				("hero_grade", h["grade"]), ("hero_enchant", h["enchant"]), ("hero_make_time", h["make_time"]), ("skill_index", h["skill_index"]), ("skill_point", h["skill_point"]),
				("skill_index2", h["skill_index_2"]), ("skill_point2", h["skill_point_2"]), ("medicine_attack_use", 0), ("medicine_defense_use", 0), ("medicine_hp_use", 0),
				("feature_skill_1", h["feature_skill_1"]), ("feature_skill_2", h["feature_skill_2"]) })
				ack["reward_" + k] = v.ToString();
			return ack;
		}

		// Skill transfer: the material hero is used up, its first skill takes the immortal warrior's slot (0 or 1).
		JObject SkillTransfer(Req r)
		{
			var h = Hero(r.S("base_hero_seq"));
			var m = Hero(r.S("material_hero_seq"));
			int skill = m == null ? 0 : FirstSkill(m);
			if (h == null || skill == 0)
				return new JObject { ["result"] = 1 };
			h["feature_skill_" + (r.I("base_hero_skill_slot") + 1)] = skill;
			RemoveHero(r.S("material_hero_seq"), new JObject());
			return new JObject { ["base_seq"] = h["hero_seq"], ["material_seq"] = r.S("material_hero_seq"), ["base_feature_skill_1_after"] = h["feature_skill_1"].ToString(), ["base_feature_skill_2_after"] = h["feature_skill_2"].ToString() };
		}

		// Badges given to an immortal warrior are used up: one enchant step.
		JObject ImmortalReinforce(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			var ack = new JObject();
			var used = r.Seq("badge_seq_", 0, 5);
			for (int i = 0; i < used.Count; i++)
			{
				Badge(used[i])?.Remove();
				ack["badge_seq_" + (i + 1)] = used[i];
			}
			h["enchant"] = (int)h["enchant"] + 1;
			ack["hero_seq"] = h["hero_seq"];
			ack["hero_enchant"] = h["enchant"].ToString();
			ack["hero_enchant_point"] = h["enchant_point"];
			ack["gold"] = Add("gold", -1000);
			return ack;
		}

		JObject ImmortalChange(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			h["hero_index"] = r.I("chang_hero_index");
			h["immortal_change_time"] = Now;		// the change's time: the cool time runs from it
			return new JObject
			{
				["hero_seq"] = h["hero_seq"], ["after_hero_index"] = h["hero_index"], ["after_skill_index"] = h["skill_index"], ["after_skill_index_2"] = h["skill_index_2"],
				["cooltime"] = h["immortal_change_time"], ["user_gold"] = Add("gold", -1000),
			};
		}

		// type: 1 list, 2 equip, 3 take off.
		JObject HeroCostume(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (r.I("type") == 2 && h != null)
				h["costume_index"] = (int?)Find(Arr("costumes"), "etc_item_seq", r.S("costume_seq"))?["etc_item_index"] ?? 0;
			if (r.I("type") == 3 && h != null)
				h["costume_index"] = 0;
			// A hero in a costume takes the costume's creature; taken off, its own again.
			int index = r.I("type") == 2 && h != null && (int)h["costume_index"] != 0 ? (int)h["costume_index"] : (int?)h?["hero_index"] ?? 0;
			return new JObject { ["costume_list"] = Arr("costumes"), ["hero_seq"] = r.S("hero_seq"), ["hero_index"] = index };
		}

		// Relic skill enchant: always succeeds, one point more.
		JObject SkillEnchant(Req r)
		{
			var h = Hero(r.S("hero_seq"));
			if (h == null)
				return new JObject { ["result"] = 1 };
			string sfx = r.I("skill_type") == 1 ? "_2" : "";
			h["skill_index" + sfx] = r.I("skill_index");
			h["skill_point" + sfx] = (int)h["skill_point" + sfx] + 1;
			return new JObject
			{
				["is_success"] = 1, ["skill_index"] = h["skill_index"], ["skill_point"] = h["skill_point"], ["skill_index_2"] = h["skill_index_2"], ["skill_point_2"] = h["skill_point_2"],
				["refresh_relic_count"] = Get("relic_explore_anc_relic_count"), ["refresh_powder_count"] = Get("relic_explore_magic_meal_count"),
			};
		}
	}
}
