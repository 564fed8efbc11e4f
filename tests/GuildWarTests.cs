using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GuildWarTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";
	const string Cards = "PopupUI_GuildVSChoose/Anchor_Center/BattlePanel/TheirTeamMemberGroup/TheirTeamMember";

	// Tower defence: the party defends the towers against the boss's waves until it falls; the end reports the points and
	// the damage dealt to the shared boss, the result shows, and its exit goes back to the lobby.
	[Fact]
	public void TowerDefenceIsFoughtToItsEndAndReported()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickModeTowerUI", "wait 2", "click UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/BT_ModeStartButton", "wait 1",
			"click PopupMessageBox_MonsterInfo OnClickStart", "wait 1", "click PopupUI_TowerDefSelectParty OnClick_Confirm", "wait 3");
		Assert.Equal("Battle_TowerDefence", Application.loadedLevelName);
		// The loop polls up to 30 times, 10 seconds each, until the result title exists. Label is
		// null before then.
		for (int i = 0; i < 30 && Session.Label(Result + "PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle") == null; i++)
			Session.Do("wait 10");
		// The fight runs until the party loses, so the end is always a failure.
		Assert.Equal("[FF0000]" + Localization.Get("MissionFailed"), Session.Label(Result + "PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle"));
		var boss = Session.Server.State["records"]["boss_defence"];
		Assert.True((long)boss["point"] > 0);
		Assert.True((long)boss["boss_hp"] < (long)boss["boss_max_hp"]);

		Session.Do("click " + Result + "BtnOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
	}

	// Guild war: seven heroes in the arena party; attacking the enemy's outer fortress takes the formation, a guardian of our guild
	// and two enemy guardians turned over from the cards (the seed's enemy guild has one member: it guards every card); the rounds
	// are fought until a side has 30 kills, the end takes the fortress's hp and pays points, and the result's OK goes back to the lobby.
	[Fact]
	public void GuildWarAttackIsFoughtOverRoundsAndTakesFortressHp()
	{
		// Seven heroes need at least five seeded ones. A missing one is cloned from heroes[i - 5]
		// with seq i + 1. Example: with five, i = 5 clones hero 0 as "6" and i = 6 clones hero 1
		// as "7". Each hero goes in party 4 at slot i.
		Session.ToLobby(s =>
		{
			JArray heroes = (JArray)s["heroes"];
			for (int i = 0; i < 7; i++)
			{
				if (i >= heroes.Count)
				{
					JObject h = (JObject)heroes[i - 5].DeepClone();
					h["hero_seq"] = (i + 1).ToString();
					heroes.Add(h);
				}
				((JArray)s["deck"]).Add(new JObject { ["hero_seq"] = heroes[i]["hero_seq"], ["party"] = 4, ["slot"] = i });
			}
		});
		Session.Do("click MainLobbyController OnClick_GuildVS", "wait 2", "click UICamera/GuildVSUI OnClickTheirsTeamAttack1", "wait 2",
			"click UICamera/ModeGuildVSArenaUI OnClick_ModeArenaStart", "wait 1", "click ArenaPartyFormation EnterArenaMap", "wait 1");
		Assert.Equal("Rival", Session.Label("PopupUI_GuardianList/Anchor_Center/RootPanel/PnDragList/ItemPrefab(Clone)/LB_UserName"));
		Session.Do("click PopupUI_GuardianList OnClick_Enter", "wait 1", "click " + Cards + "1/LockBG OnClick_OpenCard", "wait 2",
			"click " + Cards + "2/LockBG OnClick_OpenCard", "wait 1");
		Assert.Equal("Stranger", Session.Label(Cards + "2/UserGroup/LB_UserName"));
		Session.Do("wait 4");
		// The loop polls up to 40 times, 10 seconds each, for the guild war result.
		for (int i = 0; i < 40 && GameObject.Find(Result + "PnBattleResultGuildVS(Clone)") == null; i++)
			Session.Do("wait 10");
		// The win is read from our side's kills reaching 30.
		bool won = Session.Label(Result + "PnBattleResultGuildVS(Clone)/LeftWindow/OurTeamKillCount") == "30";
		Assert.EndsWith(Localization.Get(won ? "GuildVSModeWin" : "GuildVSModeFail"), Session.Label(Result + "PnBattleResultGuildVS(Clone)/ArenaResultInfo/LB_ResultBattle"));
		var war = Session.Server.State["records"]["guild_vs"];
		Assert.True((int)war["round"] >= 1);
		Assert.Equal(won ? 1 : 0, (int)war["win_count"]);
		// A win takes 2500 of index 3's 10000 hp, and a loss leaves it. A missing array counts as
		// untouched.
		Assert.Equal(won ? 7500 : 10000, (int)(war["enemy_fortress"] ?? new JArray(10000, 10000, 10000, 10000))[3]);

		// The kills are read before OK leaves the result screen; the log check below needs them.
		string kills = Session.Label(Result + "PnBattleResultGuildVS(Clone)/LeftWindow/OurTeamKillCount") + ", " + Session.Label(Result + "PnBattleResultGuildVS(Clone)/LeftWindow/TheirTeamKillCount");

		Session.Do("click " + Result + "PnBattleResultGuildVS(Clone) OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		// The guild war's log keeps the fight: our pair, the fortress, the loser's kills and the points.
		Session.Do("click MainLobbyController OnClick_GuildVS", "wait 2", "click UICamera/GuildVSUI OnClickBattleHistory", "wait 2");
		// Points: 100 for a win, 10 for a loss.
		Assert.EndsWith(", Stand-ins, Hero, Rival, 4, " + kills + ", " + (won ? 100 : 10),
			Session.Label("PopupUI_GuildVSLog/Anchor_Center/BattlePanel/PN_GuildVSLogList/ItemPrefab(Clone)/LB_ResultMessage"));
	}
}
