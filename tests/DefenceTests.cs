using Xunit;

public class DefenceTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";

	// Relic exploration: the one chosen hero (level 30, more than 3 stars) explores the first ruin and wins;
	// the server spends a ticket, opens the next ruin and pays antique dust, the screen shows it back in the lobby.
	[Fact]
	public void AntiqueExplorationIsFoughtByTheChosenHeroAndPaysDust()
	{
		Session.ToLobby(s => { s["account"]["level"] = 25; s["heroes"][4]["level"] = 30; });
		Session.Do("click LobbyUI OnClickStartVS", "wait 2", "click ModeUI/Anchor_Center/MBT_Antique OnClickAntiqueUI", "wait 2",
			"click AntiqueUI/Anchor_Center/PnMapList/UIAntiqueMapInfo01/BtMap01 OnClickMap", "wait 1");
		Assert.Equal("Mage", Session.Label("PopupUI_AntiqueSelectParty/Anchor_Center/PnRoot/Panel_Left/Formation/Panel/Formation/LB_HeroName"));

		Session.Do("click PopupUI_AntiqueSelectParty OnClickEnter", "wait 70");
		Assert.Equal("Mage", Session.Label(Result + "PnBattleResulUnit_Antique(Clone)/BattleResultParty/Formation/HeroInfo/LB_HeroName"));
		Assert.Contains(Localization.Get("MissionWin"), Session.Label(Result + "PnBattleResulUnit_Antique(Clone)/LeftTitle/Label_PartyTitle"));
		var acc = Session.Server.State["account"];
		Assert.Equal(4, (int)acc["relic_ticket"]);
		Assert.Equal(2, (int)acc["relic_explore_progress_stage"]);

		Session.Do("click " + Result + "BtnOK", "wait 8");
		Assert.Equal("MainLobby", UnityEngine.Application.loadedLevelName);
		Assert.Equal(string.Format(Localization.Get("AntiqueDustCount"), 60), Session.Label("AntiqueUI/Anchor_Bottom/BottomPanel/LeftSide/LB_MagicPowderCount"));
	}

	// Without a hero of level 30 and more than 3 stars the party popup refuses the exploration.
	[Fact]
	public void AntiqueExplorationNeedsAStrongHero()
	{
		Session.ToLobby(s => s["account"]["level"] = 25);
		Session.Do("click LobbyUI OnClickStartVS", "wait 2", "click ModeUI/Anchor_Center/MBT_Antique OnClickAntiqueUI", "wait 2",
			"click AntiqueUI/Anchor_Center/PnMapList/UIAntiqueMapInfo01/BtMap01 OnClickMap", "wait 1");
		Assert.Null(UnityEngine.GameObject.Find("PopupUI_AntiqueSelectParty"));
		Assert.Equal(Localization.Get("ErrorEmptyAntiqueHero"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
	}
}
