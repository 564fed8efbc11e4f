using Xunit;

public class DefenceTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";
	const string Popup = "PopupUI_AntiqueSelectParty/Anchor_Center/PnRoot/";

	// Relic exploration: the one chosen hero (level 30, more than 3 stars) explores the first ruin and wins;
	// the server spends a ticket, opens the next ruin and pays antique dust, the screen shows it back in the lobby.
	[Fact]
	public void AntiqueExplorationIsFoughtByTheChosenHeroAndPaysDust()
	{
		// Only the fifth seeded hero is raised to level 30, so it is the one hero the party popup
		// picks on its own. The second test, with the same seed minus this, gets no popup at all.
		Session.ToLobby(s => { s["account"]["level"] = 25; s["heroes"][4]["level"] = 30; });
		Session.Do("click LobbyUI OnClickStartVS", "wait 2", "click ModeUI/Anchor_Center/MBT_Antique OnClickAntiqueUI", "wait 2",
			"click AntiqueUI/Anchor_Center/PnMapList/UIAntiqueMapInfo01/BtMap01 OnClickMap", "wait 1");
		Assert.Equal("Mage", Session.Label(Popup + "Panel_Left/Formation/Panel/Formation/LB_HeroName"));

		// The Mage tapped again is no longer chosen: the party's confirm refuses with the game's message. Chosen again, the confirm shows it and enters.
		string[] confirm = { "click " + Popup + "Panel_Right/Panel_HeroList/Grid/ItemPrefab(Clone)#0 OnClick_Hero", "click PopupUI_AntiqueSelectParty OnClickViewParty", "wait 1" };
		Session.Do(confirm);
		Assert.Equal(Localization.Get("AntiqueStartErrorNotHero"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm");
		Session.Do(confirm);
		Assert.Equal("Mage", Session.Label(Popup + "PnPartyConfirmView/BattleResultParty/Formation/Formation_1/LB_HeroName"));
		// The wait gives the exploration fight 70 seconds to reach its result.
		Session.Do("click " + Popup + "PnPartyConfirmView OnClickEnter", "wait 70");
		Assert.Equal("Mage", Session.Label(Result + "PnBattleResulUnit_Antique(Clone)/BattleResultParty/Formation/HeroInfo/LB_HeroName"));
		Assert.Contains(Localization.Get("MissionWin"), Session.Label(Result + "PnBattleResulUnit_Antique(Clone)/LeftTitle/Label_PartyTitle"));
		var acc = Session.Server.State["account"];
		// One ticket is spent, and stage 2 is the ruin after the first one cleared.
		Assert.Equal(4, (int)acc["relic_ticket"]);
		Assert.Equal(2, (int)acc["relic_explore_progress_stage"]);

		Session.Do("click " + Result + "BtnOK", "wait 8");
		// Back in the lobby scene the antique screen is shown again, and its bottom label holds
		// the dust total.
		Assert.Equal("MainLobby", UnityEngine.Application.loadedLevelName);
		// 60 dust, filled into the localized count text.
		Assert.Equal(string.Format(Localization.Get("AntiqueDustCount"), 60), Session.Label("AntiqueUI/Anchor_Bottom/BottomPanel/LeftSide/LB_MagicPowderCount"));
	}

	// Without a hero of level 30 and more than 3 stars the party popup refuses the exploration.
	[Fact]
	public void AntiqueExplorationNeedsAStrongHero()
	{
		Session.ToLobby(s => s["account"]["level"] = 25);
		Session.Do("click LobbyUI OnClickStartVS", "wait 2", "click ModeUI/Anchor_Center/MBT_Antique OnClickAntiqueUI", "wait 2",
			"click AntiqueUI/Anchor_Center/PnMapList/UIAntiqueMapInfo01/BtMap01 OnClickMap", "wait 1");
		// The popup never opens; the refusal comes as a message box instead.
		Assert.Null(UnityEngine.GameObject.Find("PopupUI_AntiqueSelectParty"));
		Assert.Equal(Localization.Get("ErrorEmptyAntiqueHero"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
	}
}
