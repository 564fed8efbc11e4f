using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ConquestTests
{
	const string Droiyan = "UICamera/ModeDroiyanAttackUI/", DroiyanDeck = "UICamera/ModeDroiyanAttackDeckUI/Anchor_Center/ModeHeroRootPanel/";

	// Droiyan attack: a difficulty, the first step's enemy, five heroes in the deck; the battle is fought to the end,
	// reported (the next step opens on the server) and shown; OK goes back to the lobby.
	[Fact]
	public void DroiyanAttackStepIsFoughtReportedAndOpensTheNextStep()
	{
		Session.ToLobby();
		Session.Do("click MainLobbyController OnClickDroiyanAttack", "wait 2", "click " + Droiyan + " OnClickDifficulty", "wait 1",
			"click PopupUI_DifficultySelect OnClickConfirm", "wait 2",
			"click " + Droiyan + "Anchor_Center/PN_BattleMapList/PN_ClipFrame/PN_ScrollView/Grid/EnterMapButtonGroup/BT_Step1 OnClickEnterMapInfo", "wait 1");
		Assert.Equal("Bot3", Session.Label(Droiyan + "Anchor_Center/PN_EnemyView/Foreground/LB_EnemyName"));
		Session.Do("click " + Droiyan + " OnClickEnterDeckUI", "wait 2");
		for (int i = 0; i < 5; i++)
			Session.Do("click " + DroiyanDeck + "RootDeckMng/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#" + i,
				"click " + DroiyanDeck + "PN_ModeHeroPartyFormation/Formation/Panel/ArenaParty0" + i);
		Session.Do("click UICamera/ModeDroiyanAttackDeckUI OnClickEnterGame", "wait 60");
		Assert.Equal("Battle_DroiyanAttack", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label("UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResulUnit_DroiyanAttack(Clone)/LeftTitle/Label_PartyTitle"));
		Assert.Equal(2, (int)Session.Server.State["records"]["droiyan"]["cur_step"]);

		Session.Do("click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK", "wait 5");
		Assert.Equal("MainLobby", Application.loadedLevelName);
	}

	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";

	// Dominion war: the guild master picks the guild's land (GuildRaidLandJoin; a second pick the same day is refused), then raids that land from the dominion
	// screen with the party (the screen shows the second party on its tab, the first is taken) and a guild member; the boss fight runs until the party falls, the
	// result shows the boss's lost HP, and leaving it reports the damage and points: they lift the guild past the land's first guild (Open Gate, 200).
	[Fact]
	public void DominionRaidIsFoughtAndItsDamageReported()
	{
		const string Parties = "UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/";
		const string Rank = Parties + "SharedHero_Desc/LBHeroModeInfoSet/LbRank";
		Session.ToLobby(s => ((JArray)s["deck"]).Add(new JObject { ["hero_seq"] = "5", ["party"] = 1, ["slot"] = 0 }));
		// On the dominion's day the guild's rankings tab is refused with the time left.
		Session.Do("click PopupUI_MonthEvent OnClose", "click PopupUI_Notice OnClose", "click PopupUI_Daily OnClose",
			"click MainLobbyController OnClickGuildUI", "wait 2", "click GuildUI/GuildAnchor_Center/GuildTabSet/Tab1", "wait 1");
		Assert.Matches(@"^Dominion mode account time: \d+, \d+$", Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		// Before its choice, the guild has no rank on a land (Closed Door's 4).
		Session.Do("click PopupMessageBox OnClick_Confirm", "click MainLobbyController ReturnLobby", "wait 1", "click MainLobbyController OnClickModeDominionUI", "wait 3",
			"click UICamera/ModeDominionUI/Anchor_Center/PnMapList/UIMapInfoList/BtMap04 OnClickJoinLand", "wait 3");
		Assert.Equal("-", Session.Label(Rank));
		Session.Do("click PopupUI_GuildRaidBossView/Anchor_Center/Pn_Root/BT_Close OnCloseButton", "click MainLobbyController ReturnLobby", "wait 1",
			"click UICamera/ModeDominionUI/Anchor_TopLeft/Panel/BT_DominionModeJoin OnClickJoinDominionMode", "wait 1",
			"click PopupUI_LandSelect/PnLandMain/LandSelectGroup/BT_Land3 OnClickLandSelect", "click PopupUI_LandSelect OnClickJoinLand", "wait 1",
			"click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal(string.Format(Localization.Get("DominionModeMessageBox_GuildRaidLandJoinComplete"), Utility.Game.GetDominionModeLandName(3, false), "Stand-ins"),
			Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm", "click PopupUI_LandSelect/PnLandMain/LandSelectGroup/BT_Land4 OnClickLandSelect",
			"click PopupUI_LandSelect OnClickJoinLand", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal(Localization.Get("DominionModeMessageBox_AleayJoin"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal(3, (int)Session.Server.State["guild"]["no_territory"]);

		Session.Do("click PopupMessageBox OnClick_Confirm", "click PopupUI_LandSelect OnClose", "wait 1",
			"click UICamera/ModeDominionUI/Anchor_Center/PnMapList/UIMapInfoList/BtMap03 OnClickJoinLand", "wait 3", "click " + Parties + "PartyTabs/PartyTab02");
		Assert.Equal("Mage", Session.Label(Parties + "Formation/Panel/Formation_1/LB_HeroName"));
		Session.Do("click " + Parties + "PartyTabs/PartyTab01", "click " + Parties + "SharedHero_Desc/BT_ModeStartButton", "wait 1",
			"click PopupUI_GuildTowerSelectParty/Anchor_Center/Panel_Root/Panel_Right/Panel_FriendList/Grid/ItemPrefab(Clone)", "click PopupUI_GuildTowerSelectParty OnClick_Confirm", "wait 10",
			"click UICamera/Anchor_BottomRight/PnGuildCallFriend(Clone)/GuildCallFriend01", "wait 3");
		// The chosen member's hero (Rival's first) is called into the fight and goes for the boss.
		Unit friend = GameObject.Find("MyFriend_0").GetComponent<Unit>();
		Assert.Equal("200010", friend.heroInfo.UID);
		Assert.True(friend.bIsSpawned && friend.TargetUnit != null);
		Session.Do("wait 190");
		Assert.Equal("Battle_Dominion", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(Result + "PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle"));
		Assert.Equal("8100 -> 8100", Session.Label(Result + "PnBattleResulUnit(Clone)/BattleResultParty/Formation/Formation_1/LB_Exp"));

		Session.Do("click " + Result + "PnBattleResultDominion(Clone)/Parent/BT_Exit OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		var raid = Session.Server.State["records"]["dominion"];
		Assert.True((long)raid["score"] > 0);
		Assert.True((long)raid["boss_hp"] < 100000);
		Assert.Equal(1, (int)raid["join_count"]);
		Session.Do("click MainLobbyController OnClickModeDominionUI", "wait 3", "click UICamera/ModeDominionUI/Anchor_Center/PnMapList/UIMapInfoList/BtMap03 OnClickJoinLand", "wait 3");
		Assert.Equal(string.Format(Localization.Get("HeroModeRankPointAndPer"), 1, 50), Session.Label(Rank));

		// Once the land's boss has fallen, its raid is the bonus stage, and its result shows the boss killed.
		Session.Server.State["records"]["dominion"]["boss_hp"] = 0;
		Session.Do("click " + Parties + "SharedHero_Desc/BT_ModeStartButton", "wait 1", "click PopupUI_GuildTowerSelectParty OnClick_Confirm", "wait 200");
		Assert.Contains("LB_BossKill", Session.Do("dump " + Result + "PnBattleResultDominion(Clone)/Parent"));
	}

	// Space crevice time attack: the third party (Archer, Knight, Mage) clears the heaven camp's stages one after another (each reported, 20 exp for
	// the party), the last one shows the result. It was the third run of the day: a fourth is refused.
	[Fact]
	public void TimeAttackClearsEveryStageAndShowsTheResult()
	{
		Session.ToLobby(s =>
		{
			string[] party = { "3", "1", "5" };
			for (int i = 0; i < 3; i++)
				((JArray)s["deck"]).Add(new JObject { ["hero_seq"] = party[i], ["party"] = 2, ["slot"] = i });
			s["account"]["daily_timeattack_cnt"] = 2;
			s["account"]["daily_timeattack_date"] = System.DateTime.Now.ToString("yyyy-MM-dd");
		});
		Session.Do("click MainLobbyController OnClickSCMode", "wait 2", "click UICamera/ModeSpaceCreviceUI OnClickHeavenTimeAttack", "wait 1",
			"click PopupUI_SelectPartyAndHeros/Anchor_Center/Panel_Root/Panel_Left/PartyTabs/Button_Party3", "click PopupUI_SelectPartyAndHeros OnClick_Enter", "wait 300", "wait 300", "wait 300");
		Assert.Equal("Battle_TimeAttack", Application.loadedLevelName);
		Assert.Equal(string.Format(Localization.Get("SCModeResultEnd"), ResouceManager.instance.GetTimeAttackMaxLayer()),
			Session.Label(Result + "PnBattleResultSCMode(Clone)/Parent/PN_ItemListBG/LB_Result"));
		Assert.Equal(ResouceManager.instance.GetTimeAttackMaxLayer() + 1, (int)Session.Server.State["records"]["time_attack"]["best_stage"]);
		Assert.Equal(3, (int)Session.Server.State["account"]["daily_timeattack_cnt"]);
		Assert.Equal("1680 -> 1700", Session.Label(Result + "PnBattleResulUnit_SCMode(Clone)/BattleResultParty/Formation/Formation_3/LB_Exp"));
		Assert.Equal(1700, (int)Session.Server.State["heroes"][4]["exp"]);
		Assert.Equal(1600, (int)Session.Server.State["heroes"][1]["exp"]);

		Session.Do("click " + Result + "PnBattleResultSCMode(Clone)/Parent OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Session.Do("click MainLobbyController OnClickSCMode", "wait 2", "click UICamera/ModeSpaceCreviceUI OnClickHeavenTimeAttack", "wait 1");
		Assert.Equal("3/3", Session.Label("PopupUI_SelectPartyAndHeros/Anchor_Center/Panel_Root/Panel_Right/Button_Enter/LbKey"));
		Session.Do("click PopupUI_SelectPartyAndHeros OnClick_Enter", "wait 3");
		Assert.Equal(Localization.Get("ErrorTimeAttack_OverCount"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal("MainLobby", Application.loadedLevelName);
	}
}
