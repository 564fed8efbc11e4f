/*
 * Exercises the hero screen's party, arena squad, medicine, exp potion, divide, enchant, exp
 * exchange, combine and costume flows by clicking through the client. Each flow is checked against
 * both the labels shown and the server's stored heroes, deck and account. Every test enters
 * through HeroScreen, which unlocks the buttons before an optional seed edit. ServerHero, Party
 * and Gold read the server state fresh on each call. List positions appended to Item depend on how
 * the list sorts, so changing the seed shifts which hero each index taps.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class HeroTests
{
	const string Deck = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/";
	/// <summary>
	/// The list position is appended after the trailing #, as in Item + "4".
	/// </summary>
	const string Item = Deck + "Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#";
	const string Slot = Deck + "Panel_PartyFormation/Formation/Panel/Formation_";
	const string Win = "HeroWindow/Anchor_Center/Panel/";

	// A fresh account (the seed changed first) and its hero screen. The list: shared hero, party heroes, then by grade, level.
	// The account is past story map 10 and the hero window's first-use guides, so its combine, divide, exp exchange and transcend buttons are open (HeroWindow.SetBlock).
	static void HeroScreen(System.Action<JObject> seed = null)
	{
		// The seed runs after the two unlocking edits, so a test can still override them.
		Session.ToLobby(s => { s["account"]["last_stage"] = 11; s["account"]["tutorial_step"] = "15"; seed?.Invoke(s); });
		Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2");
	}

	/// <summary>
	/// FirstOrDefault yields null once the hero is gone, which the sell, divide, enchant and
	/// combine checks rely on.
	/// </summary>
	static JObject ServerHero(string seq) => (JObject)Session.Server.State["heroes"].FirstOrDefault(h => (string)h["hero_seq"] == seq);
	/// <summary>
	/// Keeps one party's deck entries ordered by slot, so the hero_seq values come out in formation
	/// order. A slot that was emptied simply drops out.
	/// </summary>
	static string[] Party(int party) => Session.Server.State["deck"].Where(d => (int)d["party"] == party).OrderBy(d => (int)d["slot"]).Select(d => (string)d["hero_seq"]).ToArray();
	static long Gold => (long)Session.Server.State["account"]["gold"];

	[Fact]
	public void PartyDeckJoinsSwapsTakesOutSharesAndSells()
	{
		HeroScreen();
		Session.Do("click " + Item + "4 OnClick_HeroItem", "wait 1", "click " + Win + "Bottom/Button_ChangeFormation", "wait 1", "click " + Slot + "4 OnClick_Formation4", "wait 2");
		Assert.Equal("Mage", Session.Label(Slot + "4/LB_HeroName"));
		// Moving slot 1's hero onto slot 2 swaps the two, which is why Party(0) later starts with
		// 2, 1.
		Session.Do("click " + Slot + "1 OnClick_Formation1", "wait 1", "click " + Win + "Bottom/Button_ChangeFormation", "wait 1", "click " + Slot + "2 OnClick_Formation2", "wait 2");
		Assert.Equal("Knight", Session.Label(Slot + "2/LB_HeroName"));
		// Taking slot 4's Mage out leaves three members and an empty name label in slot 4.
		Session.Do("click " + Slot + "4 OnClick_Formation4", "wait 1", "click " + Win + "Bottom/Button_LeftParty OnClick_LeftParty", "wait 2");
		Assert.Equal(new[] { "2", "1", "3" }, Party(0));
		Assert.Equal("", Session.Label(Slot + "4/LB_HeroName"));
		// A hero moved onto an empty slot shows only there.
		Session.Do("click " + Slot + "3 OnClick_Formation3", "wait 1", "click " + Win + "Bottom/Button_ChangeFormation", "wait 1", "click " + Slot + "4 OnClick_Formation4", "wait 2");
		Assert.Equal(new[] { "", "Archer" }, new[] { Session.Label(Slot + "3/LB_HeroName"), Session.Label(Slot + "4/LB_HeroName") });

		// Item 3 is now the Mage, hero_seq 5; as the shared hero it sorts first, so it becomes
		// item 0.
		Session.Do("click DeckMgrUI OnClick_SharedHero", "click " + Item + "3 OnClick_HeroItem", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal("5", (string)Session.Server.State["account"]["hero_share_seq"]);
		Assert.Equal("LB_HeroName \"Mage\"", Session.Do("dump " + Item + "0/LB_HeroName"));

		// A party hero cannot be sold; the level-1 grade-1 rune golem sells for 100 + 10 a level.
		Session.Do("click " + Item + "1 OnClick_HeroItem", "wait 1", "click HeroWindow OnClick_Sell", "wait 1");
		Assert.Equal(Localization.Get("NotifyCantSellInParty"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		// Item 5 is the golem, hero_seq 6. At level 1 it sells for 100 + 10 = 110 on top of the
		// starting 100000, and the count drops from six to five.
		Session.Do("click PopupMessageBox OnClick_Confirm", "click " + Item + "5 OnClick_HeroItem", "wait 1", "click HeroWindow OnClick_Sell", "wait 1", "click PopupMessageBox_WithHero OnClick_Confirm", "wait 2");
		Assert.Null(ServerHero("6"));
		Assert.Equal(100110, Gold);
		Assert.Equal("5/100", Session.Label(Deck + "Panel_HeroList/Label_HeroCount"));
	}

	[Fact]
	public void ArenaSquadTakesAHeroIntoTheArenaParty()
	{
		HeroScreen();
		Session.Do("click " + Deck + "Panel_PartyFormation/BtArenaHeroMng OnClickArenaDeckMng", "wait 2");
		const string Root = "ArenaSquadMngUI/ModeHero_Anchor_Center/ModeHeroRootPanel/", Party4 = Root + "PN_ModeHeroPartyFormation/Formation/Panel/ArenaParty0";
		// The hero at #1 is confirmed with OnButton01 and dropped on ArenaParty02, the slot number
		// being appended to Party4.
		Session.Do("click " + Root + "RootDeckMng/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#1 OnClick_HeroItem", "wait 1", "click PopupUI_HeroViewWithItem OnButton01",
			"click " + Party4 + "2", "wait 2");
		// Party 4 is the arena party; hero_seq 1, at level 10, is its only member.
		Assert.Equal(new[] { "1" }, Party(4));
		Assert.Equal("LV10", Session.Label(Party4 + "2/SpIcon/LbLevel"));
		Session.Do("click " + Party4 + "2", "wait 1", "click PopupUI_HeroViewWithItem OnButton01", "click " + Party4 + "6", "wait 2");
		// After the move to slot 6, Label gives null for slot 2's level.
		Assert.Null(Session.Label(Party4 + "2/SpIcon/LbLevel"));
		Assert.Equal("LV10", Session.Label(Party4 + "6/SpIcon/LbLevel"));
	}

	[Fact]
	public void HeroWindowDrinksMedicineAndExpPotionsAndDivides()
	{
		HeroScreen();
		// One attack medicine is drunk and confirmed, and the enchant popup that follows is closed
		// before the checks.
		Session.Do("click " + Item + "4 OnClick_HeroItem", "wait 1", "click " + Win + "Right_HeroInfo/BT_DrinkMedicine OnClick_MedicineInfo", "click HeroWindow OnClick_MedicineDrink", "wait 1",
			"click PopupMessageBox OnClick_Confirm", "wait 2", "click PopupMessageBox_HeroEnchant OnClose", "wait 1");
		Assert.Equal(1, (int)ServerHero("5")["medicine_attack_use"]);
		Assert.Equal(string.Format(Localization.Get("ItemCount"), 2), Session.Label(Win + "Right_MedicineInfo/Center/SP_Slot1/LB_Count"));

		// A middle potion is 500 exp: level 5 (1600) to 2100 of the 900 to level 6.
		const string Middle = Win + "Right_EXPUPInfo/Center/SP_Slot2";
		// Pressing and releasing the middle slot once queues a single potion, which is then
		// applied and confirmed.
		Session.Do("click HeroWindow OnClick_HeroInfo", "click " + Win + "Right_HeroInfo/Panel_Center/BT_EXPUP OnClick_EXPUP", "click " + Middle + " OnClick_MiddleExpPotionSlot",
			"click " + Middle + " OnPressed", "click " + Middle + " OnRelease", "click HeroWindow OnClick_EXPUPApply", "click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal(2100, (int)ServerHero("5")["exp"]);
		Assert.Equal(4, (int)Session.Server.State["account"]["potion_m"]);
		// The label shows 500 of 900, which is 55.56% into level 5; one middle potion is spent,
		// leaving 4.
		Assert.Equal("LV5 55.56%", Session.Label(Win + "Right_EXPUPInfo/Center/SP_BeforeEXP/Label"));

		Session.Do("click HeroWindow OnClick_HeroInfo", "click " + Win + "Right/Button_HeroDivide OnClick_Divide", "wait 1", "click PopupMessageBox_WithHero OnClick_Confirm", "wait 2");
		Assert.Null(ServerHero("5"));
		Assert.Equal("Level: 1", Session.Label("PopupMessageBox_WithHero/Anchor_Center/Panel/HeroGrid/Hero01/LB_HeroLevel"));
		Assert.Equal("6/100", Session.Label(Deck + "Panel_HeroList/Label_HeroCount"));
	}

	// The golem's rate (ResHeroEnchantRule: 10000 is 100%) and the knight's enchant points, shown and drawn: a sure step.
	[Fact]
	public void HeroEnchantUsesUpTheMaterialHero()
	{
		// 9500 enchant points on the 10000 scale make the 95.00% bonus; with the golem's 5.00% the
		// total reaches 100%.
		HeroScreen(s => s["heroes"][0]["enchant_point"] = 9500);
		const string Ui = "HeroEnchantMgrUI/Anchor_Center/Panel_EnchantMgrUI/";
		Session.Do("click " + Item + "0 OnClick_HeroItem", "wait 1", "click HeroWindow OnClick_Enchant", "wait 2",
			"click " + Ui + "Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0 OnClick_HeroItem", "wait 1");
		Assert.Equal("[54FF64]5.00 %\n[FFFFFF]+\n" + Localization.Get("EnchantBonus") + "\n[54FF64]95.00 %", Session.Label(Ui + "Panel_Enchant/Enchant/Panel/EnchantMaterial01/Foreground/Label"));
		Session.Do("click HeroEnchantMgrUI OnClick_Enchant", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 3");
		Assert.Equal(1, (int)ServerHero("1")["enchant"]);
		Assert.Null(ServerHero("6"));
		// The enchant charges 800 gold from the 100000 the account starts with.
		Assert.Equal(100000 - 800, Gold);
		Assert.Equal("Enchant: 1", Session.Label(Ui + "Panel_Enchant/Enchant/Panel/EnchantHero/LB_HeroEnchant"));
	}

	[Fact]
	public void HeroExpExchangeTradesLevelsBetweenTwoHeroes()
	{
		HeroScreen();
		const string Ui = "HeroChangeExpUI/Anchor_Center/PnChangeExpMng/";
		// Hero 5 at level 5 is traded against the right-hand list's first hero, hero_seq 1 at
		// level 10.
		Session.Do("click " + Item + "4 OnClick_HeroItem", "wait 1", "click " + Win + "Right/Button_ChangeEXP OnClick_ChangeExp", "wait 2",
			"click " + Ui + "PnRight/PnHeroList/HeroTable/HeroItemButton(Clone)#0 OnClick_HeroItem", "click " + Ui + "PnLeft/BtChangeExp", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 9");
		// The levels swap: 5 becomes 10 and 10 becomes 5.
		Assert.Equal(10, (int)ServerHero("5")["level"]);
		Assert.Equal(5, (int)ServerHero("1")["level"]);
		Assert.Equal("LV 10", Session.Label(Ui + "PnResult/TargetHero/NewState/HeroStat_Value/Label_Value_0"));
		Assert.Equal("Level: 10", Session.Label(Ui + "PnLeft/ChangeHero/Panel/TargettHero/LB_HeroLevel"));
	}

	/// <summary>
	/// Exp is set to the start of the hero's level, 100 × (level − 1)², so level 5 holds 1600 and
	/// level 30 holds 84100.
	/// </summary>
	static JObject Hero(string seq, int resId, int level, int enchant) => new JObject
	{
		["hero_seq"] = seq, ["hero_index"] = resId, ["type"] = "0", ["level"] = level, ["grade"] = 3, ["enchant"] = enchant, ["enchant_point"] = 0, ["reinforce_count"] = 0,
		["exp"] = 100 * (level - 1) * (level - 1), ["transcend"] = 0, ["weapon_seq"] = "", ["armor_seq"] = "", ["accessory_seq"] = "", ["make_time"] = "2024-01-01 00:00:00",
		["skill_index"] = 0, ["skill_point"] = 0, ["skill_index_2"] = 0, ["skill_point_2"] = 0, ["rebirth_count"] = 0, ["medicine_attack_use"] = 0, ["medicine_defense_use"] = 0,
		["medicine_hp_use"] = 0, ["immortal_change_time"] = "", ["feature_skill_1"] = 0, ["feature_skill_2"] = 0, ["costume_index"] = 0,
	};

	// Two grade-3 heroes at level 30 and +5, out of the party (the 5th and 6th of the list), give offers of grade 4 (ResCreature: the Mage); the third offer
	// is opened for the gold the screen shows. Then two grade-2 militias give offers of grade 3.
	[Fact]
	public void HeroCombineTakesTwoFullHeroesAndGivesTheChosenOne()
	{
		HeroScreen(s =>
		{
			((JArray)s["heroes"]).Add(Hero("7", 1002, 30, 5));
			((JArray)s["heroes"]).Add(Hero("8", 1003, 30, 5));
			for (int i = 9; i <= 10; i++)
			{
				JObject h = Hero(i.ToString(), 1006, 30, 5);
				// The second pair is lowered to grade 2, so its combine offers grade 3.
				h["grade"] = 2;
				((JArray)s["heroes"]).Add(h);
			}
		});
		const string Pick = "PopupMessageBox_CombineSelect/Anchor_Center/Panel/Panel_Center/HeroItemButton";
		// Shared by both combines: it pairs the open hero with the first entry of the combine list
		// and confirms.
		string[] combine = { "click " + Win + "Right/Button_HeroCombine OnClick_Combine", "wait 2",
			"click HeroCombineMgrUI/Anchor_Center/Panel_CombineMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0 OnClick_HeroItem",
			"click HeroCombineMgrUI OnClick_Combine", "wait 1", "click PopupMessageBox_WithHero OnClick_Confirm", "wait 2" };
		Session.Do("click " + Item + "5 OnClick_HeroItem", "wait 1");
		Session.Do(combine);
		Assert.Null(ServerHero("7"));
		Assert.Null(ServerHero("8"));
		Assert.Equal("Mage", Session.Label(Pick + "1/LB_HeroName"));
		// The third offer costs 4000: 100000 − 4000 = 96000, both on the server and in the
		// client's Account.Gold string.
		Session.Do("click PopupMessageBox_CombineSelect OnClickPlusOpen");
		Assert.Equal("Hero combine success tip 3: 4000", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm", "wait 5");
		Assert.Equal(96000, Gold);
		Assert.Equal("96000", Singleton<AccountInfo>.instance.Account.Gold);
		Session.Do("click " + Pick + "3 OnClick_HeroItem", "click PopupMessageBox_CombineSelect OnClick_Confirm", "wait 3");
		// The chosen reward is appended last: resource 1005 at grade 4.
		JToken reward = Session.Server.State["heroes"].Last;
		Assert.Equal(1005, (int)reward["hero_index"]);
		Assert.Equal(4, (int)reward["grade"]);

		// The militias follow the party and the two mages.
		string[] third = { "Knight", "Swordsman", "Archer", "Healer" };
		Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2", "click " + Item + "6 OnClick_HeroItem", "wait 1");
		Session.Do(combine);
		// The offers are checked only for membership in the four grade-3 names.
		Assert.Contains(Session.Label(Pick + "1/LB_HeroName"), third);
		Assert.Contains(Session.Label(Pick + "2/LB_HeroName"), third);
		Session.Do("click " + Pick + "2 OnClick_HeroItem", "click PopupMessageBox_CombineSelect OnClick_Confirm", "wait 3");
		Assert.Equal(3, (int)Session.Server.State["heroes"].Last["grade"]);
	}

	[Fact]
	public void DividingASecondTranscendHeroGivesMedicines()
	{
		HeroScreen(s => { JObject h = Hero("7", 1002, 10, 0); h["transcend"] = 2; ((JArray)s["heroes"]).Add(h); });
		Session.Do("click " + Item + "5 OnClick_HeroItem", "wait 1", "click " + Win + "Right/Button_HeroDivide OnClick_Divide", "wait 1", "click PopupMessageBox_WithHero OnClick_Confirm", "wait 2");
		Assert.Null(ServerHero("7"));
		// Dividing the transcend-2 hero pays 4 HP medicines, both on the server and in the
		// client's count.
		Assert.Equal(4, (int)Session.Server.State["account"]["medicine_hp"]);
		Assert.Equal(4f, Singleton<AccountInfo>.instance.Account.MedicineHPCount);
	}

	[Fact]
	public void ImmortalHeroWindowOpensItsCostumes()
	{
		// An immortal warrior (grade 11) of a hero that has a costume: the window asks for the costumes, then offers them.
		HeroScreen(s => { JObject h = Hero("7", 1001, 10, 0); h["grade"] = 11; ((JArray)s["heroes"]).Add(h); });
		Session.Do("click " + Item + "4 OnClick_HeroItem", "wait 2");
		Assert.NotNull(UnityEngine.GameObject.Find(Win + "BT_Costume"));
		Session.Do("click " + Win + "BT_Costume OnClick_Costume", "wait 2");
		// After the costume button is clicked, the top of the screen stack must be the CostumeItem
		// state.
		Assert.Equal(ScreenChanger.ECurrentUIState.CostumeItem, ScreenChanger.StackFunc.Peek().state);
	}
}
