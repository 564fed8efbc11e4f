using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class HeroGrowthTests
{
	/// <summary>
	/// A whole server hero record. By default it has grade 3 and has never been transcended.
	/// </summary>
	static JObject Hero(string seq, int resId, int level, int enchant, int grade = 3, int transcend = 0) => new JObject
	{
		["hero_seq"] = seq, ["hero_index"] = resId, ["type"] = "0", ["level"] = level, ["grade"] = grade, ["enchant"] = enchant, ["enchant_point"] = 0,
		["reinforce_count"] = 0, ["exp"] = 0, ["transcend"] = transcend, ["weapon_seq"] = "", ["armor_seq"] = "", ["accessory_seq"] = "", ["make_time"] = "2024-01-01 00:00:00",
		["skill_index"] = 0, ["skill_point"] = 0, ["skill_index_2"] = 0, ["skill_point_2"] = 0, ["rebirth_count"] = 0, ["medicine_attack_use"] = 0,
		["medicine_defense_use"] = 0, ["medicine_hp_use"] = 0, ["immortal_change_time"] = "", ["feature_skill_1"] = 0, ["feature_skill_2"] = 0, ["costume_index"] = 0,
	};

	/// <summary>
	/// Null once the server has no hero with the seq, which is how a consumed material is shown.
	/// </summary>
	static JObject ServerHero(string seq) => (JObject)((JArray)Session.Server.State["heroes"]).FirstOrDefault(h => (string)h["hero_seq"] == seq);

	// The hero window of a hero out of the party (a tap in the party screen's hero list), then its transcend button,
	// open to an account past story map 10 and the hero window's first-use guides (HeroWindow.SetBlock).
	static void TranscendScreenFor(string seq)
	{
		Session.TapHero(seq);
		Session.Do("click HeroWindow/Anchor_Center/Panel/Right/Button_HeroTranscend OnClick_Transcend", "wait 1");
	}

	static void TranscendOpen(JObject s)
	{
		// Both the stage and the tutorial step are needed before the hero window's transcend
		// button opens.
		s["account"]["last_stage"] = 11;
		s["account"]["tutorial_step"] = "15";
	}

	/// <summary>
	/// The first hero in the material table; its index is appended to the name.
	/// </summary>
	const string Material = "UICamera/HeroTranscendMgrUI/Anchor_Center/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0";

	[Fact]
	public void TranscendUsesUpTheChosenMaterialHero()
	{
		Session.ToLobby(s =>
		{
			TranscendOpen(s);
			JArray heroes = (JArray)s["heroes"];
			heroes.Add(Hero("7", 1002, 30, 5));
			// The only other 1002 hero, so it is the first material offered, at level 1.
			heroes.Add(Hero("8", 1002, 1, 0));
		});
		TranscendScreenFor("7");
		Assert.Equal("Level: 1", Session.Label(Material + "/LB_HeroLevel"));
		Session.Do("click " + Material, "click UICamera/HeroTranscendMgrUI OnClick_Transcend", "wait 2");
		Assert.Equal(1, (int)ServerHero("7")["transcend"]);
		Assert.Null(ServerHero("8"));
		// The client holds the transcend count as a float.
		Assert.Equal(1f, Singleton<AccountInfo>.instance.GetHero("7").Transcend);
		// The material slot empties once its hero is used up.
		Assert.Equal("", Session.Label("UICamera/HeroTranscendMgrUI/Anchor_Center/Panel_Transcend/MaterialHero/LB_HeroLevel"));
	}

	// A hero transcended once (grade 6, level 30, +8) is transcended again through the confirm popup.
	[Fact]
	public void SecondTranscendGoesThroughItsConfirmPopup()
	{
		// The material shares the target's hero index and grade 6.
		Session.ToLobby(s => { TranscendOpen(s); ((JArray)s["heroes"]).Add(Hero("9", 1003, 30, 8, 6, 1)); ((JArray)s["heroes"]).Add(Hero("10", 1003, 1, 0, 6)); });
		TranscendScreenFor("9");
		Session.Do("click " + Material, "click UICamera/HeroTranscendMgrUI OnClick_Transcend", "wait 1", "click PopupUI_Hero2ndTranscend OnClick_Transcend2ndReq", "wait 4");
		Assert.Equal(2, (int)ServerHero("9")["transcend"]);
		Assert.Null(ServerHero("10"));
		Assert.True(Singleton<AccountInfo>.instance.GetHero("9").Is2ndTranscend);
	}

	[Fact]
	public void HeroBookReloadsWhichHeroesWereObtained()
	{
		// The 1003 entry is removed, so the book's count is built without that hero.
		Session.ToLobby(s => ((JArray)s["book"]).First(b => (int)b["hero_index"] == 1003).Remove());
		// The book opens on the immortal tab (the contents version opens the soul masters); the hero tab counts the heroes
		// and shows its first grade-1 hero.
		Session.Do("click MainLobbyController OnClickHeroBookUI", "wait 2", "click UICamera/HeroBookUI OnClick_Hero");
		Assert.Equal("Hero book count: 4, 6", Session.Label("UICamera/HeroBookUI/Anchor_Center/LB_GetHeroCount"));
		Assert.Equal("Militia", Session.Label("UICamera/HeroBookUI/Anchor_Center/HeroBookWindow/Panel/Panel_Center/LB_HeroName"));
		Session.Do("click UICamera/HeroBookUI OnClick_ImmortalWarrior", "click UICamera/HeroBookUI/Anchor_Center/PN_HeroBookBG/BT_Costume OnClick_Costume", "wait 1");
		Assert.Equal(Localization.Get("CostumeBookDesc"), Session.Label("PopupUI_CostumeBook/Anchor_Center/Panel/LB_Desc"));
	}
}
