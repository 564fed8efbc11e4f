using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class ImmortalTests
{
	const string Win = "HeroWindow/Anchor_Center/Panel/";

	static JToken ServerHero(string seq) => Session.Server.State["heroes"].FirstOrDefault(h => (string)h["hero_seq"] == seq);

	// An immortal Archer (level 1) and a grade-6 Mage, from the immortal's hero window: a big exp potion takes it to level 3 (the level-up popup
	// shows both levels); it changes into the immortal Mage (the list from the server, 1000 gold; a second change waits for the cool time);
	// then the Mage hands its skill on to the immortal's first slot and is used up.
	[Fact]
	public void AnImmortalLevelsUpChangesAndTakesOverASkill()
	{
		Session.ToLobby(s =>
		{
			// Each hero is a deep clone of the seed's second hero, so every field other than those
			// set here is a valid stored hero.
			foreach (var (seq, res, grade) in new[] { ("7", 1203, 11), ("8", 1005, 6) })
			{
				JObject hero = (JObject)s["heroes"][1].DeepClone();
				hero["hero_seq"] = seq; hero["hero_index"] = res; hero["grade"] = grade; hero["level"] = 1; hero["exp"] = 0;
				// Both heroes get the same two feature skills. After the skill pass, slot 1 on the
				// immortal reads 10005.
				hero["feature_skill_1"] = 10003; hero["feature_skill_2"] = 10008;
				((JArray)s["heroes"]).Add(hero);
			}
		});
		Session.TapHero("7");
		const string Big = Win + "Right_EXPUPInfo/Center/SP_Slot3";
		Session.Do("click " + Win + "Right_HeroInfo/Panel_Center/BT_EXPUP OnClick_EXPUP", "click " + Big + " OnClick_BigExpPotionSlot",
			"click " + Big + " OnPressed", "click " + Big + " OnRelease", "click HeroWindow OnClick_EXPUPApply", "click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal(3, (int)ServerHero("7")["level"]);
		Assert.Equal("Immortal level up info: 1", Session.Label("PopupUI_ImmortalLevelUp/Anchor_Center/Panel/Foreground/LB_PreLevelInfo"));
		Assert.Equal("Immortal level up info: 3", Session.Label("PopupUI_ImmortalLevelUp/Anchor_Center/Panel/Foreground/LB_NextLevelInfo"));

		Session.Do("click PopupUI_ImmortalLevelUp OnClick_Confirm", "click HeroWindow OnClick_HeroInfo", "click HeroWindow OnClick_ImmortalChange", "wait 1",
			"click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal("Immortal Mage", Session.Label("PopupMessageBox_ImmortalSelect/Anchor_Center/Panel/HeroGrid/Hero01/LB_HeroName"));
		Session.Do("click PopupMessageBox_ImmortalSelect OnClickConfirm", "wait 2");
		Assert.Equal(1205, (int)ServerHero("7")["hero_index"]);
		// The change costs 1000 gold from 100000.
		Assert.Equal(99000, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal("Immortal Mage", Session.Label(Win + "Right_HeroInfo/Panel_Center/Label_HeroName"));
		Session.Do("click HeroWindow OnClick_ImmortalChange", "wait 1");
		// Only the message's leading part is compared.
		Assert.StartsWith("Have immortal change cool time: 7, 6, 23, ", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));

		Session.Do("click PopupMessageBox OnClick_Confirm", "click HeroWindow OnClick_SkillPassed", "wait 1", "click PopupMessageBox_SkillPassed OnClick_Confirm", "wait 2",
			"click HeroTranscendImmortalUI/Anchor_Center/Panel_TranscendMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/HeroCharacteristic(Clone)0",
			"click HeroTranscendImmortalUI OnClick_SkillPassed", "wait 1");
		Assert.Equal("Mage", Session.Label("PopupMessageBox_WithHero/Anchor_Center/Panel/HeroGrid/Hero02/LB_HeroName"));
		Session.Do("click PopupMessageBox_WithHero OnClick_Confirm", "wait 4");
		Assert.Null(ServerHero("8"));
		// Slot 1 now holds the Mage's skill on both the server and the client, replacing the 10003
		// set in the seed.
		Assert.Equal(10005, (int)ServerHero("7")["feature_skill_1"]);
		Assert.Equal(10005, (int)Singleton<AccountInfo>.instance.GetHero("7").ImmortalSkillIndex1);
		// No button lock may be left once the skill pass has finished.
		Assert.False(UIButton.DisableAll);
	}
}
