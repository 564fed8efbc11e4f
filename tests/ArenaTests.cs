using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";
	const string Champ = "UICamera/ModeChampLeagueUI/Anchor_Center/PN_RankSet/";
	const string FriendRow = "UICamera/FriendMngUI/FriendUI_AnchorCenter/PN_FriendMngBody/PN_FriendList/ItemPrefab(Clone)";

	// Seven heroes in the arena party (deck 4): the five of the seed and two more of their kinds.
	static void SeedArena(JObject s)
	{
		JArray heroes = (JArray)s["heroes"];
		string[] party = { "1", "2", "3", "4", "5", "7", "8" };
		for (int i = 5; i < 7; i++)
		{
			JObject h = (JObject)heroes[i - 4].DeepClone();
			h["hero_seq"] = party[i];
			heroes.Add(h);
		}
		for (int i = 0; i < 7; i++)
			((JArray)s["deck"]).Add(new JObject { ["hero_seq"] = party[i], ["party"] = 4, ["slot"] = i });
	}

	// The battle is fought to its end (the result's OK button shows, at most two minutes), then OK goes back to the lobby.
	static string FightToTheEnd()
	{
		// 24 waits of 5 seconds give the two minutes; the loop ends as soon as the OK button
		// exists, so a battle that never ends fails on the label read below.
		for (int i = 0; i < 24 && GameObject.Find(Result + "BtnOK") == null; i++)
			Session.Do("wait 5");
		// The label is read before OK is clicked, since OK leaves the battle scene. HeroVS builds
		// the plain result unit, every other mode the _Arena one.
		string title = Session.Label(Result + (SceneController.Mode == SceneController.EBattleMode.HeroVS ? "PnBattleResulUnit(Clone)" : "PnBattleResulUnit_Arena(Clone)") + "/LeftTitle/Label_PartyTitle");
		Session.Do("click " + Result + "BtnOK", "wait 5");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		return title;
	}

	// Hero mode: the screen shows the server's tickets; one battle uses the last, a second start is refused; a restart shows the kept points and wins.
	[Fact]
	public void HeroBattleIsFoughtAndCountsTicketWinsAndPoints()
	{
		const string Info = "UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/";
		string[] open = { "click MainLobbyController OnClickStartVS", "wait 2", "click MainLobbyController OnClickModeHeroUI", "wait 2" };
		// One ticket (stamina 1) and four earlier wins; the battle below uses that ticket, and
		// later checks subtract the 4 to count its win.
		Session.ToLobby(s => { s["records"]["hero_battle"]["stamina"] = 1; s["records"]["hero_battle"]["win"] = 4; s["users"][0]["records"]["hero_battle"] = new JObject { ["point"] = 1100 }; });
		Session.Do(open);
		// Worked: the 1 ticket of 10 shows as "01/10".
		Assert.Equal("01/10", Session.Label(Info + "LBHeroModeInfoSet/LbCount"));
		// The second list tab shows the ranking (RankingSearch): the seed's Rival, then the account, at the rank and per (of 5 players) the screen shows.
		const string List = "UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList/";
		Session.Do("click " + List + "HeroModeInfoTabs/Tab1", "wait 1");
		// Only active rows are counted; inactive children of the grid are skipped.
		string[] rows = GameObject.Find(List + "PN_DragRankList/GridRankList").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.FindChild("LB_HeroLvName").GetComponent<UILabel>().text).ToArray();
		Assert.Equal(5, rows.Length);
		Assert.Equal(string.Format(Localization.Get("SharedHeroDisplay"), 10, "Hero"), rows[1]);
		// Worked: rank 2 of 5 players is 40%.
		Assert.Equal(string.Format(Localization.Get("HeroModeRankPointAndPer"), 2, 40), Session.Label(Info + "LBHeroModeInfoSet/LbRank"));
		Session.Do("click " + Info + "BT_ModeStartButton", "click PopupMessageBox OnClick_Confirm", "wait 3");
		Assert.Equal("Battle_HeroVS", Application.loadedLevelName);
		Assert.NotNull(FightToTheEnd());

		JToken hb = Session.Server.State["records"]["hero_battle"];
		Assert.Equal(1, (int)hb["count"]);
		Assert.Equal(0, (int)hb["stamina"]);
		// Back on the hero mode screen: no ticket left; a win also earned the defence team 3 spare points, collected there (HeroBattleGetPoint) with a box to close.
		Assert.Equal("00/10", Session.Label(Info + "LBHeroModeInfoSet/LbCount"));
		// The first confirm closes the points box; the start is then pressed with no ticket left.
		Session.Do("click PopupMessageBox OnClick_Confirm", "click " + Info + "BT_ModeStartButton");
		Assert.Equal(Localization.Get("ArenaLowCount"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		// won is 0 or 1: the server's wins minus the seeded 4.
		int won = (int)hb["win"] - 4;
		// Each win adds 13 points to 1000. Worked: one win gives 1013.
		Assert.Equal(1000 + 13 * won, (int)hb["point"]);

		Session.Do("click PopupMessageBox OnClick_Confirm");
		// Level 0 restarts the game from its first scene; the wait lets it reach the lobby before
		// the screen is opened again.
		Application.LoadLevel(0);
		Session.Do("wait 8");
		Session.Do(open);
		Assert.Equal(string.Format(Localization.Get("HeroModeItemPoint"), 1000 + 13 * won), Session.Label(Info + "LBHeroModeInfoSet/LbBattleScore"));
		Assert.Equal(string.Format(Localization.Get("HeroModeCount"), 4 + won), Session.Label(Info + "LBHeroModeInfoSet/LbWin"));
	}

	[Fact]
	public void ArenaFightAgainstAChosenOpponentUsesATicketAndIsRecorded()
	{
		Session.ToLobby(SeedArena);
		Session.Do("click MainLobbyController OnClickStartVS", "wait 2", "click MainLobbyController OnClickArenaUI", "wait 2");
		Assert.Equal(string.Format(Localization.Get("RemainedCount"), 5, 10), Session.Label(Champ + "MyInfoGruop/LB_BattleCount"));
		// A look at the opponent's heroes first (ArenaGetUserInfo).
		Session.Do("click " + Champ + "PN_FighterList/FighterGrid/ItemPrefab(Clone)#0 OnClickVisit", "wait 1");
		Assert.Equal("3", Session.Label("PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroList/Label_HeroCount"));
		Session.Do("click PopupUI_FriendHeroView OnCloseButton");
		Session.Do("click " + Champ + "PN_FighterList/FighterGrid/ItemPrefab(Clone)#0 OnClickBattle", "wait 1", "click ArenaPartyFormation EnterArenaMap", "wait 3");
		Assert.Equal("Battle_Arena", Application.loadedLevelName);
		Assert.Equal("LV12 Rival", Session.Label("UICamera/Anchor_Top/Panel/EnemyInfo/LbName"));
		FightToTheEnd();

		JToken arena = Session.Server.State["records"]["arena"];
		Assert.Equal(4, (int)arena["count"]);
		// A match_result of 2 counts as a win here: it adds 10 points (1010), anything else leaves
		// 1000.
		int result = (int)arena["results"]["20001"]["match_result"];
		Assert.Equal(result == 2 ? 1010 : 1000, (int)arena["point"]);
		// The lobby opens the champions league again, asked anew (ArenaEnter): the ticket gone, the new score, the fight's result on the opponent's row,
		// and the account's rank and per (of 5 players) where its ranking tab places it; its tabs show the rewards, the total and the friends' ranking.
		Assert.Equal(string.Format(Localization.Get("RemainedCount"), 4, 10), Session.Label(Champ + "MyInfoGruop/LB_BattleCount"));
		Assert.Equal(string.Format(Localization.Get("HeroModeItemPoint"), (int)arena["point"]), Session.Label(Champ + "MyInfoGruop/LB_Score"));
		// StartsWith, because the label carries more text after the colour tag and word: blue for
		// a win, red for a loss.
		Assert.StartsWith(result == 2 ? "[00BFFF]" + Localization.Get("WinMsg") : "[DC143C]" + Localization.Get("LoseMsg"), Session.Label(Champ + "PN_FighterList/FighterGrid/ItemPrefab(Clone)/BT_Battle/Label"));
		// The rank is read before any tab is clicked, as it was first shown.
		string myRank = Session.Label(Champ + "MyInfoGruop/LB_Rank");
		// Clicks tab BT_Tab0{i} and returns the given label of each active child of the list.
		string[] Tab(int i, string list, string label)
		{
			Session.Do("click UICamera/ModeChampLeagueUI/Anchor_Center/RankTabSet/BT_Tab0" + i, "wait 1");
			return GameObject.Find(Champ + list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.FindChild(label).GetComponent<UILabel>().text).ToArray();
		}
		Assert.Equal(15, Tab(1, "PN_RewardList", "LB_Reward").Length);
		// Split(']')[1] drops the leading colour tag; a name with no ']' would throw here.
		Assert.Equal(new[] { "Rival", "Stranger", "Hero", "Buddy", "Pupil" }, Tab(2, "PN_FighterList/FighterGrid", "LB_UserName").Select(n => n.Split(']')[1]));
		// Worked: rank 3 of 5 players is 60%.
		Assert.Equal(Localization.Get("RankTitle") + " " + string.Format(Localization.Get("HeroModeItemRank"), 3) + " [00FF00](60%)", myRank);
		Assert.Equal(new[] { "Rival", "Hero", "Buddy" }, Tab(3, "PN_FighterList/FighterGrid", "LB_UserName").Select(n => n.Split(']')[1]));
	}

	[Fact]
	public void FriendBattleNeedsAFullArenaPartyAndEarnsAGameKey()
	{
		// An empty seed leaves the arena party unfilled, so the start is refused and the lobby
		// stays.
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickFriendMng", "wait 2", "click " + FriendRow + " OnClickFriendBattleReady", "wait 1",
			"click PopupMessageBox_FriendBattle OnClickStart", "wait 2");
		Assert.Equal(Localization.Get("FriendVSHasNotParty"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal("MainLobby", Application.loadedLevelName);

		// SeedArena fills all seven slots of party 4, which the 7-vs-7 friend battle needs.
		Session.ToLobby(SeedArena);
		// The key count is read before the battle so the gain of exactly one can be checked.
		long keys = (long)Session.Server.State["account"]["game_key"];
		Session.Do("click LobbyUI OnClickFriendMng", "wait 2", "click " + FriendRow + " OnClickFriendBattleReady", "wait 1",
			"click PopupMessageBox_FriendBattle OnClickStart", "wait 3");
		Assert.Equal(SceneController.EBattleMode.Friend7vs7, SceneController.Mode);
		Assert.Equal("LV8 Buddy", Session.Label("UICamera/Anchor_Top/Panel/EnemyInfo/LbName"));
		FightToTheEnd();
		Assert.Equal(1, (int)Session.Server.State["account"]["friend_battle_get_key_count"]);
		Assert.Equal(keys + 1, (long)Session.Server.State["account"]["game_key"]);
	}
}
