/*
 * Drives the item screen through the game's own clicks. After each action it checks the server's
 * item and account state, the client's AccountInfo copy and the labels shown. ToItemScreen gives
 * every test a fresh server and sign-in, then edits sword 104 on both sides before it opens the
 * equipment box. Uid reads an item's seq from a grid cell before the action moves or removes that
 * cell. Item then looks the seq up in the server state, and gives null once the item is gone.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
	const string Cells = "ItemMngUI/Item_AnchorCenter/RootItemList/PN_DragItemList/ItemListGrid/ItemPrefab(Clone)/";
	const string EnchantUI = "ItemEnchantUI/Item_AnchorCenter/";
	const string Menu = "PopupUI_ItemMenu/Anchor_Center/Panel/ItemPopupRoot/EquipmentGroup/";

	// A fresh account in the lobby (the seed's unequipped items 103 and 104), with the item screen open on its equipment box
	// (the screen reopens on the box last shown while the game runs). The account is past story map 14 and the item menu's first-use
	// guides, so its evolution, smelt and divide buttons are open (PopupUI_ItemMenu.SetBlock).
	static void ToItemScreen(int grade = 2, int enchant = 0, System.Action<JObject> seed = null)
	{
		// The test's seed runs after these two settings, so it can change or add to them. A seed
		// is always passed here, so ToLobby always boots a fresh server.
		Session.ToLobby(s => { s["account"]["last_stage"] = 15; s["account"]["tutorial_step"] = "17"; seed?.Invoke(s); });
		// Sword 104 is changed after sign-in, so the server's JSON and the client's EquipmentInfo
		// are set by hand to the same numbers. Each assignment yields the stored JToken, which is
		// cast onto the client field, so ToItemScreen(5, 7) leaves grade 5 and enchant 7 on both
		// sides.
		EquipmentInfo sword = Singleton<AccountInfo>.instance.GetEquipment("104");
		sword.Grade = (int)(Item("104")["grade"] = grade);
		sword.Enchant = (int)(Item("104")["enchant"] = enchant);
		Session.Do("click MainLobbyController OnClickItemMng", "wait 1", "click ItemMngUI OnClickEquipmentBox");
	}

	/// <summary>
	/// Null when no item has that seq, which the tests use to see that an item was sold, divided or
	/// used up.
	/// </summary>
	static JObject Item(string seq) => (JObject)Session.Server.State["items"].FirstOrDefault(i => (string)i["item_seq"] == seq);

	/// <summary>
	/// GameObject.Find gives null for a cell not shown, so this is read only while the cell is on
	/// screen and before the action that takes it away.
	/// </summary>
	static string Uid(string cell) => GameObject.Find(cell).GetComponent<UIItemData>().userItem.GetUID();

	[Fact]
	public void EquipsSellsAndExpandsTheInventory()
	{
		ToItemScreen();
		// Two unequipped items (103 and 104) out of a box of 100.
		Assert.Equal("Item storage count: 2, 100", Session.Label("ItemMngUI/Item_AnchorCenter/RootItemList/EquipmentGroup/LB_Itemcount"));
		// Read before equipping, as the ring then leaves the unequipped grid.
		string ring = Uid(Cells + "Item3");
		Session.Do("click " + Cells + "Item3", "click PopupUI_ItemMenu OnClickEquip",
			"click ItemMngUI/Item_AnchorCenter/RootHeroList/PN_HeroList/ItemPrefab(Clone)/EquipmentGroup/SP_ItemSlot03", "wait 1");
		Assert.Equal("1", (string)Item(ring)["hero_seq"]);

		string sword = Uid(Cells + "Item2");
		Session.Do("click " + Cells + "Item2", "click PopupUI_ItemMenu OnClickEquipmentSell", "click PopupUI_ItemSell OnClickSellConfirm", "wait 1");
		Assert.Null(Item(sword));
		// The seed's 100000 gold plus the sword's sale price of 200.
		Assert.Equal(100200, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal("Item storage count: 0, 100", Session.Label("ItemMngUI/Item_AnchorCenter/RootItemList/EquipmentGroup/LB_Itemcount"));

		Session.Do("click ItemMngUI/Item_AnchorCenter/RootItemList/EquipmentGroup/SpEquipmentCountPlus OnClickEquipmentInvenPlus", "wait 1",
			"click PopupMessageBox_InvenExpand OnClickBuy", "wait 1");
		Assert.Equal(5, (int)Session.Server.State["account"]["item_ext_inventory_count"]);
		// 500 crystals less 10 for the expansion.
		Assert.Equal(490, (int)Session.Server.State["account"]["crystal"]);
	}

	// The ring on the hero is refused; from the sword's menu both unequipped items (grade 2) are divided, for 2 hammers each.
	[Fact]
	public void DividesTwoItemsForHammers()
	{
		ToItemScreen();
		Session.Do("click ItemMngUI/Item_AnchorCenter/RootHeroList/PN_HeroList/ItemPrefab(Clone)/EquipmentGroup/SP_ItemSlot01", "click " + Menu + "BT_ItemDivide OnClickEquipmentDivide");
		Assert.Equal("Item not divide", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		const string List = EnchantUI + "RootItemList/PN_EnchantDragItemList/ItemPrefab(Clone)/";
		// The message and the menu are closed first, so the sword's cell can be clicked. The
		// divide view lists both unequipped items, and both are picked before confirming.
		Session.Do("click PopupMessageBox OnClick_Confirm", "click PopupUI_ItemMenu OnClose", "click " + Cells + "Item2", "click " + Menu + "BT_ItemDivide OnClickEquipmentDivide", "wait 1",
			"click " + List + "Item1", "click " + List + "Item2", "click ItemEnchantUI OnClick_Confirm", "wait 1");
		Assert.Null(Item("103"));
		Assert.Null(Item("104"));
		Assert.Null(Singleton<AccountInfo>.instance.GetEquipment("104"));
		// The seed's 10 hammers plus 2 for each of the two items.
		Assert.Equal(14, (int)Session.Server.State["account"]["hammer"]);
		Assert.Equal("14", Singleton<AccountInfo>.instance.Account.Hammer);
		Assert.Equal("+4", Session.Label("PopupUI_ItemDivideResult/Anchor_Center/PN_DivideResult/LB_ResultHammerCount"));
	}

	[Fact]
	public void EnchantsAnItemWithAnotherAsMaterial()
	{
		ToItemScreen();
		string target = Uid(Cells + "Item2");
		Session.Do("click " + Cells + "Item2", "click PopupUI_ItemMenu OnClickEquipmentEnchant", "wait 1");
		string material = Uid(EnchantUI + "RootItemList/PN_EnchantDragItemList/ItemPrefab(Clone)/Item1");
		Session.Do("click " + EnchantUI + "RootItemList/PN_EnchantDragItemList/ItemPrefab(Clone)/Item1", "click ItemEnchantUI OnClick_Confirm", "wait 1");
		Assert.Equal(1, (int)Item(target)["enchant"]);
		Assert.Null(Item(material));
		Assert.Equal("Enchant success", Session.Label(EnchantUI + "LB_Result"));
		Assert.Equal("+1", Session.Label(EnchantUI + "ItemTarget/LB_Enchant"));
	}

	[Fact]
	public void EvolvesAndTranscendsAFullyEnchantedItem()
	{
		ToItemScreen(5, 7);
		Session.Do("click " + Cells + "Item2", "click " + Menu + "BT_ItemSum OnClickEquipmentEvolution", "wait 1", "click ItemEnchantUI OnClick_Confirm", "wait 1");
		// The evolved item is found as the last entry of the server's items, and 104 itself is
		// gone.
		Assert.Null(Item("104"));
		Assert.Equal(6, (int)Session.Server.State["items"].Last["grade"]);
		Assert.Equal(490, (int)Session.Server.State["account"]["crystal"]);
		Assert.Equal("Item mng evolution", Session.Label(EnchantUI + "LB_Result"));

		// With fewer runes than the transcend's 10, the game's message; then with the seed's 100.
		string[] transcend = { "click " + Cells + "Item2", "click PopupUI_ItemMenu OnClickEquipmentTransced", "wait 1", "click ItemEnchantUI OnClick_Confirm", "wait 1" };
		// Each ToItemScreen boots a fresh server, so 104 is back at grade 6 and enchant 7. Here it
		// has only 5 runes; below it has the seed's 100.
		ToItemScreen(6, 7, s => s["account"]["rune"] = 5);
		Session.Do(transcend);
		Assert.Equal(Localization.Get("ItemTranscendDesc2"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal(0, (int)Item("104")["transcend_value"]);
		ToItemScreen(6, 7);
		Session.Do(transcend);
		Assert.Equal(1, (int)Item("104")["transcend_value"]);
		// 100 runes less the transcend's 10.
		Assert.Equal(90, (int)Session.Server.State["account"]["rune"]);
		Assert.Equal("Item mng transcend", Session.Label(EnchantUI + "LB_Result"));
	}

	[Fact]
	public void SmeltsAnItemForTheHammersOfItsGrade()
	{
		ToItemScreen(3);
		string target = Uid(Cells + "Item2");
		Session.Do("click " + Cells + "Item2", "click " + Menu + "BT_ItemSmelt OnClickEquipmentSmelt", "wait 1", "click ItemSmeltUI OnClickItemSmelt");
		Assert.Equal("Notice smelt: 3", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm", "wait 1");
		// The new value is on the server and in the client's option list before the smith's
		// animation plays.
		Assert.Equal("11", (string)Item(target)["stat1"]);
		// 10 hammers less the 3 that the notice names for grade 3.
		Assert.Equal(7, (int)Session.Server.State["account"]["hammer"]);
		Assert.Equal("7", Singleton<AccountInfo>.instance.Account.Hammer);
		Assert.Equal(11f, Singleton<AccountInfo>.instance.GetEquipment(target).OptionList[0].Option_Value);

		// The smith hammers the gauges up (its clip's events), then the result shows.
		Session.Do("wait 7");
		Assert.False(UIButton.DisableAll);
		Assert.Equal("11", Session.Label("PopupUI_ItemSmeltResult/Anchor_Center/PN_SmeltResult/ItemPopupStatus/OptionGroupBG01/LB_StatusValue"));

		Session.Do("click PopupUI_ItemSmeltResult OnClickResultSmeltRevert", "wait 1");
		// Reverting puts the stat back to 10 on both sides and closes the result popup.
		Assert.Equal("10", (string)Item(target)["stat1"]);
		Assert.Equal(10f, Singleton<AccountInfo>.instance.GetEquipment(target).OptionList[0].Option_Value);
		Assert.Null(GameObject.Find("PopupUI_ItemSmeltResult"));
	}
}
