/*
 * Drives the weekly dungeon's stone exchange and summon screens through session commands and
 * checks each step against both the screen labels and the server's account record. The first test
 * exchanges stones, summons, retries and keeps a hero; the second checks how far one stone button
 * fills the summon.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class SummonTests
{
	/// <summary>
	/// Path prefixes joined to child names in click and label commands; Result is the hero name
	/// label on the summon result popup.
	/// </summary>
	const string Exchange = "PopupUI_ExchangeStone/Anchor_Center/Panel/Panel_Center/";
	const string Graph = "SummonPageUI/PnSummonMain/SummonRun/SummonGraphGroup/";
	const string Result = "PopupMessageBox_SummonResult/Anchor_Center/ResultGet/PN_Hero3DView/LB_HeroName";

	/// <summary>
	/// Read anew on each use, so asserts see the server's account after the latest commands.
	/// </summary>
	static JObject Account => (JObject)Session.Server.State["account"];

	// Exchange tickets turn five melee stones into five defence stones; the ten defence stones summon a grade 4 defender, summoned
	// again for crystals with the same mix, and kept: the stones and tickets are spent and the hero joins.
	[Fact]
	public void StonesAreExchangedAndSummonAHeroThatIsKept()
	{
		Session.ToLobby(s => { s["account"]["level"] = 25; s["account"]["defence_stone"] = 5; s["account"]["melee_stone"] = 5; s["account"]["exchange_ticket"] = 6; });
		// Hero count before the summon, so the kept hero is checked as exactly one more.
		int heroes = ((JArray)Session.Server.State["heroes"]).Count;
		Session.Do("click LobbyUI OnClickStartVS", "wait 1", "click ModeUI OnClickModeWeekyDungeonUI", "wait 2", "click ModeWeeklyDungeonUI OnClick_ExchangeStone", "wait 1");
		Assert.Equal("X6", Session.Label(Exchange + "ExchangeTicket/LB_Ambount"));
		// Each round moves one melee stone to defence and spends one ticket, so six tickets less
		// five rounds leaves X1.
		for (int i = 0; i < 5; i++)
			Session.Do("click " + Exchange + "SummonStoneItem02/BT_Minus OnClick_Minus_Melee", "click " + Exchange + "SummonStoneItem02/BT_Minus OnRelease_Exchange",
				"click " + Exchange + "SummonStoneItem01/BT_Plus OnClick_Plus_Defence", "click " + Exchange + "SummonStoneItem01/BT_Plus OnRelease_Exchange");
		Assert.Equal("X1", Session.Label(Exchange + "ExchangeTicket/LB_Ambount"));
		Session.Do("click PopupUI_ExchangeStone OnClick_Confirm", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 2");
		// Values line up by position with the key names: ten defence, no melee, one ticket left,
		// no choose tickets.
		Assert.Equal(new[] { 10, 0, 1, 0 }, new[] { "defence_stone", "melee_stone", "exchange_ticket", "choose_ticket" }.Select(k => (int)Account[k]));
		Assert.Equal("X10", Session.Label("ModeWeeklyDungeonUI/PnDungeonMain/SummonStone/SummonStoneItem01/LB_Ambount"));

		// One press, click and release on the defence button fills the mix with all ten stones,
		// shown as 100%.
		Session.Do("click ModeWeeklyDungeonUI OnClick_Summon", "wait 3", "click SummonPageUI OnClick_SummonGraph",
			"click " + Graph + "BT_DefencePlus OnPressed", "click " + Graph + "BT_DefencePlus OnClick_DefencePlus", "click " + Graph + "BT_DefencePlus OnRelease");
		Assert.Equal("100%", Session.Label(Graph + "SP_DefenceValueBG/Label"));
		Session.Do("click SummonPageUI OnClick_SummonSetupComplete", "click SummonPageUI OnClick_SummonRun", "click PopupMessageBox OnClick_Confirm", "wait 6");
		Assert.Equal("Knight", Session.Label(Result));
		Assert.Equal(0, (int)Account["defence_stone"]);

		Session.Do("click PopupMessageBox_SummonResult OnClick_RetrySummon", "click PopupMessageBox OnClick_Confirm", "wait 6");
		Assert.Equal("Knight", Session.Label(Result));
		// The retry is paid in crystals, and the client's Gem string must match the server's
		// count.
		Assert.Equal(450, (int)Account["crystal"]);
		Assert.Equal("450", AccountInfo.instance.Account.Gem);

		Session.Do("click PopupMessageBox_SummonResult OnClick_SummonComplete", "click PopupMessageBox OnClick_Confirm", "wait 3");
		JArray list = (JArray)Session.Server.State["heroes"];
		Assert.Equal(heroes + 1, list.Count);
		Assert.Equal((1001, 4), ((int)list.Last["hero_index"], (int)list.Last["grade"]));
		Assert.True(AccountInfo.instance.heroes.ContainsKey((string)list.Last["hero_seq"]));
		// The result popup's name label must be gone once the keep is confirmed.
		Assert.Null(Session.Label(Result));
		Assert.Equal("X0", Session.Label("SummonPageUI/PnSummonMain/SummonList/SummonStoneItem01/LB_Ambount"));
	}

	// A stone button adds no more than the summon has room for (10) and no more than the account has: three defence stones, then
	// the four melee stones (room for seven) leave none of either.
	[Fact]
	public void AStoneButtonAddsAtMostTheStonesOwned()
	{
		// Seven stones in all, fewer than the summon's room of ten, so each button is capped by
		// what the account owns.
		Session.ToLobby(s => { s["account"]["level"] = 25; s["account"]["defence_stone"] = 3; s["account"]["melee_stone"] = 4; });
		Session.Do("click LobbyUI OnClickStartVS", "wait 1", "click ModeUI OnClickModeWeekyDungeonUI", "wait 2",
			"click ModeWeeklyDungeonUI OnClick_Summon", "wait 3", "click SummonPageUI OnClick_SummonGraph",
			"click " + Graph + "BT_DefencePlus OnPressed", "click " + Graph + "BT_DefencePlus OnClick_DefencePlus", "click " + Graph + "BT_DefencePlus OnRelease",
			"click " + Graph + "BT_MeleePlus OnPressed", "click " + Graph + "BT_MeleePlus OnClick_MeleePlus", "click " + Graph + "BT_MeleePlus OnRelease");
		// Both stone counts in the summon list read X0; items 01 and 02 are built from the index.
		Assert.Equal(new[] { "X0", "X0" }, new[] { 1, 2 }.Select(i => Session.Label("SummonPageUI/PnSummonMain/SummonList/SummonStoneItem0" + i + "/LB_Ambount")));
	}
}
