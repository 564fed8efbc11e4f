/*
 * Buys in the shop, the recharge list, the treasure store and at sign-in. It checks the server's
 * account and lists against the client's AccountInfo and the labels shown. Store payments are set
 * up with InAppBillingHandler_IAB.SetPaid inside a seed, before the sign-in that credits them.
 * Each test starts from a fresh server.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class ShopTests
{
	const string Box = "UICamera/ShopUI/ShopAnchor_Center/PN_ShopList/BoxShopGrid/";
	const string Treasure = "UICamera/TreasureStoreUI/Anchor_Center/";

	static JObject Account => (JObject)Session.Server.State["account"];

	// A fresh sign-in, so that no screen another test left open hides the lobby's buttons.
	static void FreshLobby() => Session.ToLobby(state => { });

	[Fact]
	public void ShopSellsAHeroBoxForGold()
	{
		FreshLobby();
		int heroes = ((JArray)Session.Server.State["heroes"]).Count;
		Session.Do("click LobbyUI OnClickShopUI", "wait 3");
		// The cost label groups thousands, while the account's gold string below does not.
		Assert.Equal("5,000", Session.Label(Box + "000_001/BT_Buy/LB_Cost"));

		Session.Do("click " + Box + "000_001/BT_Buy OnClickBuy", "click PopupMessageBox_WithImage OnClick_Confirm", "wait 3");
		// 100000 gold less the box's 5000.
		Assert.Equal(95000, (int)Account["gold"]);
		Assert.Equal(heroes + 1, ((JArray)Session.Server.State["heroes"]).Count);
		Assert.Equal("95000", AccountInfo.instance.Account.Gold);
		Assert.Equal(string.Format(Localization.Get("TakeHero"), "Swordsman"), Session.Label("UICamera/PopupMessageBox_Take/Anchor_Center/Panel/Foreground/Label_Desc"));
	}

	[Fact]
	public void CrystalPurchaseIsRefusedWhileTheStoreSaysUnpaid()
	{
		FreshLobby();
		Session.Do("click LobbyUI OnClickShopUI", "wait 3", "click UICamera/ShopUI OnClick_Recharge", "wait 1");
		string row = "UICamera/PopupUI_Recharge/ShopAnchor_Center/Parent/PN_Recharge/RechargeTable/ShopItemRecharge(Clone)0";
		Assert.Equal("ShopJewel", Session.Label(row + "/LB_ShopItemName"));

		// Nothing was marked paid, so the seed's 500 crystals stand.
		Session.Do("click " + row + "/BT_Buy OnClickBuy", "click PopupMessageBox_WithImage OnClick_Confirm", "wait 3");
		Assert.Equal(500, (int)Account["crystal"]);
		Assert.Equal("500", AccountInfo.instance.Account.Gem);
	}

	[Fact]
	public void PaidCrystalPurchaseIsCreditedAtSignIn()
	{
		// The purchase is marked paid in the seed, so it is credited during this sign-in: 500 +
		// 110 = 610.
		Session.ToLobby(state => InAppBillingHandler_IAB.SetPaid("jewel_100"));
		Assert.Equal(610, (int)Account["crystal"]);
		Assert.Equal("610", AccountInfo.instance.Account.Gem);
	}

	[Fact]
	public void TreasureShopSellsEachSlotOnce()
	{
		FreshLobby();
		int badges = ((JArray)Session.Server.State["badges"]).Count;
		Session.Do("click LobbyUI OnClickTreasureStore", "wait 3");
		Assert.Equal("Champion Badge", Session.Label(Treasure + "Slot02/LB_Name"));

		Session.Do("click " + Treasure + "Slot02 OnClickBuy", "wait 3");
		Assert.Equal(490, (int)Account["crystal"]);
		Assert.Equal(badges + 1, ((JArray)Session.Server.State["badges"]).Count);
		Assert.Equal("Champion Badge", Session.Label("UICamera/PopupMessageBox_TakeItem/Anchor_Center/Panel/LB_ItemName"));
		// Here dump answers with the object's name alone, so the sold-out sprite is found.
		Assert.Equal("SP_SoldOut", Session.Do("dump " + Treasure + "Slot02/SP_SoldOut"));

		// A second buy of the slot changes neither crystals nor badges.
		Session.Do("click " + Treasure + "Slot02 OnClickBuy", "wait 3");
		Assert.Equal(490, (int)Account["crystal"]);
		Assert.Equal(badges + 1, ((JArray)Session.Server.State["badges"]).Count);
	}

	// The daily check reports a running monthly card, whose popup shows its end; a card bought at sign-in adds 30 days to it.
	[Fact]
	public void MonthlyCardIsShownAtTheDailyCheckAndExtendedWhenBought()
	{
		// Five days ahead. The format drops the milliseconds, so end.AddDays(30), formatted the
		// same way, matches the server's string exactly.
		System.DateTime end = System.DateTime.Now.AddDays(5);
		Session.ToLobby(s =>
		{
			InAppBillingHandler_IAB.SetPaid("monthly_card");
			s["account"]["monthly_card_end"] = end.ToString("yyyy-MM-dd HH:mm:ss");
		});
		Assert.Equal(string.Format(Localization.Get("MonthlyCardDesc"), end.Month, end.Day), Session.Label("PopupMessageBox_MonthlyCard/Anchor_Center/Panel/Foreground/Label_Desc"));
		// The new card extends the running end, not today's date.
		Assert.Equal(end.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"), (string)Account["monthly_card_end"]);
	}

	// Once the first recharge is made, a shop selling a package opens on its notice.
	[Fact]
	public void ShopSellingAPackageOpensItsNotice()
	{
		Session.ToLobby(s => s["account"]["first_buy_cash"] = 1);
		Session.Do("click LobbyUI OnClickShopUI", "wait 3");
		Assert.Equal(Localization.Get("NoticeShopNormal"), Session.Label("PopupUI_NoticeShop/Anchor_Center/Panel/LB_Desc"));
	}
}
