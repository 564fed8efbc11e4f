using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BadgeTests
{
	const string Cells = "ItemMngUI/Item_AnchorCenter/RootItemList/PN_DragItemList/ItemListGrid/ItemPrefab(Clone)/";
	const string Combine = "BadgeCombineUI/AnchorCenter/PN_Center/";

	/// <summary>
	/// Unsmelted badges carry null stat1 and stat_type1; smelted ones have stat 1 at "3". An empty
	/// hero_seq and is_equip 0 mean unequipped.
	/// </summary>
	static JObject Badge(string seq, int grade, bool smelted) => new JObject
	{
		["badge_index"] = seq, ["item_index"] = 301, ["grade"] = grade, ["is_equip"] = 0, ["badge_type"] = 0, ["hero_seq"] = "",
		["stat1"] = smelted ? "3" : null, ["stat_type1"] = smelted ? 1 : null, ["stat_grade1"] = 0,
	};

	/// <summary>
	/// Returns null once the server no longer holds the badge, which the Null asserts rely on.
	/// </summary>
	static JObject ServerBadge(string seq) => (JObject)Session.Server.State["badges"].FirstOrDefault(b => (string)b["badge_index"] == seq);

	// The badge box lists smelted badges first, then by grade: 201 (smelted), 310 and 311 (grade 3), the six of grade 2.
	// 310 and 311 are smelted one after the other, with the hammers of their kind (BadgeRes: 2; the second time the smith is already loaded); then the six grade-2
	// badges are combined into one of grade 3.
	[Fact]
	public void SmeltsABadgeAndCombinesSixIntoAHigherGrade()
	{
		Session.ToLobby(s =>
		{
			JArray badges = (JArray)s["badges"];
			// Only equipped seed badges stay. ToList takes a snapshot, so Remove does not change
			// the sequence being enumerated.
			badges.Where(b => (int)b["is_equip"] == 0).ToList().ForEach(b => b.Remove());
			badges.Add(Badge("310", 3, false));
			badges.Add(Badge("311", 3, false));
			// The six grade-2 badges get seqs 300 to 305.
			for (int i = 0; i < 6; i++)
				badges.Add(Badge((300 + i).ToString(), 2, false));
		});
		// The box's first cell is the shop sign's place: a tap opens the shop.
		Session.Do("click MainLobbyController OnClickItemMng", "wait 1", "click ItemMngUI OnClickBadgeBox", "wait 1", "click " + Cells + "Item1", "wait 1");
		Assert.Equal("ShopHeroBox", Session.Label("ShopUI/ShopAnchor_Center/PN_ShopList/BoxShopGrid/000_000/LB_ShopItemName"));
		Session.Do("click MainLobbyController OnClickItemMng", "wait 1");
		for (int i = 0; i < 2; i++)
		{
			// Worked: i = 0 taps Item3 (310), i = 1 taps Item4 (311); Item1 is the shop sign and
			// Item2 the smelted 201.
			Session.Do("click " + Cells + "Item" + (3 + i), "click PopupUI_ItemMenu OnClickBadgeSmelt", "wait 1");
			// Each smelt uses 2 hammers: 10 before the first, 8 before the second.
			Assert.Equal("Smelt material count: " + (10 - 2 * i), Session.Label("PopupUI_BadgeSmelt/Anchor_Center/PN_SmeltResult/SP_TopBG/LB_HammerCount"));
			Session.Do("click PopupUI_BadgeSmelt OnClickSmeltRun", "wait 3");
			// Server and client counts must agree after each smelt: 8, then 6.
			Assert.Equal(8 - 2 * i, (int)Session.Server.State["account"]["hammer"]);
			Assert.Equal((8 - 2 * i).ToString(), Singleton<AccountInfo>.instance.Account.Hammer);
			Assert.Equal("Max HP", Session.Label("PopupUI_ItemMenu/Anchor_Center/Panel/ItemPopupRoot/BadgeGroup/StatValueGroup/LB_StatusKey01"));
			// Buttons must be enabled again once the request has answered.
			Assert.False(UIButton.DisableAll);
			Session.Do("click PopupUI_ItemMenu OnClose");
		}

		// "(Clone)#1" picks the grid's second ItemPrefab row; its first cell opens the combine.
		Session.Do("click " + Cells.Replace("(Clone)/", "(Clone)#1/") + "Item1", "click PopupUI_ItemMenu OnClickBadgeCombine", "wait 1");
		Assert.Equal("Badge storage count: 6, 100", Session.Label(Combine + "PN_ItemMngBG/BadgeGroup/LB_Badgecount"));
		for (int i = 0; i < 6; i++)
			Session.Do("click " + Combine + "RootItemList/PN_EnchantDragItemList/ItemListGrid/ItemPrefab(Clone)/Item1");
		Session.Do("click BadgeCombineUI OnClick_Combine", "click PopupMessageBox OnClick_Confirm", "wait 8");
		// Badge 300, one of the six materials, is used up on the server.
		Assert.Null(ServerBadge("300"));
		// The combined badge is appended last.
		Assert.Equal(3, (int)Session.Server.State["badges"].Last["grade"]);
		Assert.Equal(99000, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal("Champion Badge", Session.Label(Combine + "RootItemCombine/PN_CombineBody/MaterialListGroup/MaterialResult/LB_EqItemName"));
		Assert.False(UIButton.DisableAll);
	}

	const string Costumes = "CostumeItemUI/Anchor_Center/Grid/CostumeItem(Clone)";

	// The seed's Knight, an immortal warrior (seq 9).
	static void ImmortalKnight(JObject s)
	{
		// A copy of the first seed hero; grade 11 makes it immortal.
		JObject hero = (JObject)s["heroes"][0].DeepClone();
		hero["hero_seq"] = "9";
		hero["grade"] = 11;
		((JArray)s["heroes"]).Add(hero);
	}

	// An immortal Knight's hero window opens its costume screen: the default skin (worn) and the Knight costume (for sale).
	// The costume is bought, worn, then taken off again; the costume book counts it as obtained.
	[Fact]
	public void BuysWearsAndTakesOffACostume()
	{
		Session.ToLobby(ImmortalKnight);
		Session.Do("click MainLobbyController OnClickCostumeBookUI", "wait 1");
		// Worked: 0 of 1 costumes obtained before the purchase.
		Assert.Equal("Costume book count: 0, 1", Session.Label("PopupUI_CostumeBook/Anchor_Center/Panel/LB_Count"));
		Session.Do("click PopupUI_CostumeBook OnClose");

		Session.TapHero("9");
		Session.Do("click HeroWindow OnClick_Costume", "wait 2");
		Assert.Equal("Default skin", Session.Label(Costumes + "0/LB_Name"));
		Assert.Equal("50", Session.Label(Costumes + "1/BT_Purchase/Label"));
		Session.Do("click " + Costumes + "1", "wait 1");
		// The 50-crystal price leaves 450.
		Assert.Equal(450, (int)Session.Server.State["account"]["crystal"]);
		Assert.Equal("Costume notice 02: ShopCostumeKnight", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));

		// A second tap on the bought costume wears it.
		Session.Do("click PopupMessageBox OnClick_Confirm", "click " + Costumes + "1", "wait 1");
		Assert.Equal(1101, (int)Session.Server.State["heroes"].Last["costume_index"]);
		// The client's ResID follows the worn costume.
		Assert.Equal(1101, Singleton<AccountInfo>.instance.GetHero("9").ResID);
		Assert.NotNull(GameObject.Find(Costumes + "1/BT_PutOn"));

		// Tapping the default skin takes the costume off: index 0, ResID back to 1001.
		Session.Do("click " + Costumes + "0", "wait 1");
		Assert.Equal(0, (int)Session.Server.State["heroes"].Last["costume_index"]);
		Assert.Equal(1001, Singleton<AccountInfo>.instance.GetHero("9").ResID);
		Session.Do("click MainLobbyController OnClickCostumeBookUI", "wait 1");
		// Taking it off does not undo its count in the book.
		Assert.Equal("Costume book count: 1, 1", Session.Label("PopupUI_CostumeBook/Anchor_Center/Panel/LB_Count"));
	}

	// With fewer crystals than the costume's 50 the costume screen refuses with its message and offers the recharge shop.
	[Fact]
	public void ACostumeIsNotBoughtWithTooFewCrystals()
	{
		// 40 crystals is below the price of 50.
		Session.ToLobby(s => { ImmortalKnight(s); s["account"]["crystal"] = 40; });
		Session.TapHero("9");
		Session.Do("click HeroWindow OnClick_Costume", "wait 2", "click " + Costumes + "1", "wait 1");
		Assert.Equal(Localization.Get("CostumeNotice04"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm", "wait 1");
		Assert.NotNull(GameObject.Find("PopupUI_Recharge"));
		// A refused purchase spends nothing and changes no costume.
		Assert.Equal(40, (int)Session.Server.State["account"]["crystal"]);
		Assert.Equal(0, (int)Session.Server.State["heroes"].Last["costume_index"]);
	}

	// A twice-transcended grade-6 Swordsman (level 35, +5) and a grade-6 Goblin of the same (melee) class become one immortal warrior: the confirm
	// popup shows both, the choice popup offers the table's immortal Archer and Mage, the first is taken with both first skills, back to the lobby.
	[Fact]
	public void TwoHeroesBecomeTheChosenImmortalWarrior()
	{
		Session.ToLobby(s =>
		{
			JArray heroes = (JArray)s["heroes"];
			// Both clone the seed's second hero: "7" as 1002 with two transcends, "8" as 2001 with
			// none.
			foreach (var (seq, res, transcend) in new[] { ("7", 1002, 2), ("8", 2001, 0) })
			{
				JObject hero = (JObject)heroes[1].DeepClone();
				hero["hero_seq"] = seq; hero["hero_index"] = res; hero["grade"] = 6; hero["level"] = 35; hero["enchant"] = 5; hero["transcend"] = transcend;
				heroes.Add(hero);
			}
		});
		Session.TapHero("7");
		// The first candidate in the table is taken as the material.
		Session.Do("click HeroWindow OnClick_TranscendImmortal", "wait 2",
			"click HeroTranscendImmortalUI/Anchor_Center/Panel_TranscendMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/HeroCharacteristic(Clone)0",
			"click HeroTranscendImmortalUI OnClick_Transcend", "wait 1");
		Assert.Equal("Goblin", Session.Label("PopupMessageBox_WithHero/Anchor_Center/Panel/HeroGrid/Hero02/LB_HeroName"));
		Session.Do("click PopupMessageBox_WithHero OnClick_Confirm", "wait 2");
		Assert.Equal("Immortal Mage", Session.Label("PopupMessageBox_ImmortalSelect/Anchor_Center/Panel/HeroGrid/Hero02/LB_HeroName"));
		// The material hero has already left the client before the choice is confirmed.
		Assert.Null(Singleton<AccountInfo>.instance.GetHero("8"));
		Session.Do("click PopupMessageBox_ImmortalSelect OnClickConfirm", "wait 4");
		JObject immortal = (JObject)Session.Server.State["heroes"].Last;
		Assert.Equal(1203, (int)immortal["hero_index"]);
		Assert.Equal((10001, 10007), ((int)immortal["feature_skill_1"], (int)immortal["feature_skill_2"]));
		// Both heroes are gone on the server; the immortal has a seq of its own.
		Assert.DoesNotContain(Session.Server.State["heroes"], h => (string)h["hero_seq"] == "7" || (string)h["hero_seq"] == "8");
		Assert.True(Singleton<AccountInfo>.instance.GetHero((string)immortal["hero_seq"]).IsImmortalWarrior);
		Assert.Equal("MainLobby", Application.loadedLevelName);

		// The new immortal's change offers only the other immortal: the choice popup opens again with one slot, not the transcend's second.
		Session.TapHero((string)immortal["hero_seq"]);
		Session.Do("click HeroWindow/Anchor_Center/Panel/Right_Immortal/Button_ImmortalChange", "wait 1", "click PopupMessageBox/Anchor_Center/Panel/Button_Confirm", "wait 2");
		Assert.Equal("Immortal Mage", Session.Label("PopupMessageBox_ImmortalSelect/Anchor_Center/Panel/HeroGrid/Hero01/LB_HeroName"));
		// No second slot exists in the change popup.
		Assert.Null(GameObject.Find("PopupMessageBox_ImmortalSelect/Anchor_Center/Panel/HeroGrid/Hero02"));
	}

	// An immortal warrior (level 30) is enchanted on its screen with a badge, which is used up.
	[Fact]
	public void AnImmortalWarriorIsEnchantedWithABadge()
	{
		Session.ToLobby(s =>
		{
			JObject hero = (JObject)s["heroes"][1].DeepClone();
			hero["hero_seq"] = "7"; hero["hero_index"] = 1203; hero["grade"] = 11; hero["level"] = 30;
			((JArray)s["heroes"]).Add(hero);
		});
		Session.TapHero("7");
		Session.Do("click HeroWindow OnClick_ImmortalEnchant", "wait 2");
		Assert.Equal("Badge storage count: 3, 100", Session.Label("ImmortalEnchantUI/AnchorCenter/PN_Center/BadgeGroup/LB_Badgecount"));
		// The badge's UID is read before the enchant, because the badge is gone afterwards.
		string badge = GameObject.Find("ImmortalEnchantUI/AnchorCenter/PN_Center/RootItemList/PN_EnchantDragItemList/ItemListGrid/ItemPrefab(Clone)/Item1").GetComponent<UIItemData>().userItem.GetUID();
		Session.Do("click ImmortalEnchantUI/AnchorCenter/PN_Center/RootItemList/PN_EnchantDragItemList/ItemListGrid/ItemPrefab(Clone)/Item1",
			"click ImmortalEnchantUI OnClick_Enchant", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 5");
		Assert.Equal(1, (int)Session.Server.State["heroes"].Last["enchant"]);
		Assert.Null(ServerBadge(badge));
		Assert.Equal("Immortal enchant current +1", Session.Label("ImmortalEnchantUI/AnchorCenter/PN_Center/RootItemEnchant/PN_EnchantBody/LB_EnchantTitle"));
		Assert.False(UIButton.DisableAll);
	}
}
