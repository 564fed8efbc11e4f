using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	const string ResultTitle = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle";
	const string Guide = "PopupUI_Tutorial/Anchor_Bottom/Panel/LB_Guide";

	// The story map is fought by the AI alone; the result is reported and shown; OK goes back to the lobby.
	[Fact]
	public void StoryBattleFromTheLobbyIsFoughtReportedAndLeadsBackToTheLobby()
	{
		Session.Boot();
		Session.ToLobby();
		// Gold and item count are taken before the battle, so its rewards show as differences.
		long gold = (long)Session.Server.State["account"]["gold"];
		int items = ((JArray)Session.Server.State["items"]).Count;
		Session.Do("click MainLobbyController OnClickStartBattle", "wait 2",
			"click UICamera/NormalModeUI/Anchor_Center/PnActList/UINormalMapInfo01/Map01 OnClickButtonInMap", "wait 1");
		Assert.Equal("Forest 1", Session.Label("PopupUI_SelectPartyAndFriend/Anchor_Center/Panel_Root/Panel_Right/Label_MapName"));

		// The fourth hero has no active skill: its skill slot is hidden while it is chosen, and shown again for the first.
		Session.Do("click PopupUI_SelectPartyAndFriend OnClick_Enter", "wait 4", "click Panel_Party/Party4/Button", "click Panel_Party/Party1/Button");
		// Session.Do returns which object handled the click; the skill must reach GameController.
		Assert.Equal("ok (OnClick_ActiveSkill1 on GameController)",
			Session.Do("click UICamera/Anchor_BottomRight/Panel_BottomRight/SkillSet/ActiveSkillSet(Clone)/ActiveSkill OnClick_ActiveSkill1"));
		// The wait covers the whole AI battle; the result then shows inside the battle scene.
		Session.Do("wait 86");
		Assert.Equal("Battle_Story", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(ResultTitle));
		// The map gives 80 gold and one item.
		Assert.Equal(gold + 80, (long)Session.Server.State["account"]["gold"]);
		Assert.Equal(items + 1, ((JArray)Session.Server.State["items"]).Count);

		Session.Do("click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Assert.Equal("Forest 1", Session.Label("PopupUI_SelectPartyAndFriend/Anchor_Center/Panel_Root/Panel_Right/Label_MapName"));
	}

	// A new account before the tutorial battle (step None, under 3 heroes) is sent into it from the title; its end moves the tutorial on,
	// and a restart (the same prefs and server) goes by it to the lobby: the title reads the step that the server kept.
	// The lobby guides the first lobby step (JoinParty); a visit to the party screen and back, or the restart, moves nothing on; the join does.
	// Each guide is the shown screen's. The first story battle gives the account the map's exp (ResMap AccountExp, 20: it stays at level 1),
	// so a restart after it resumes at HeroEnchant with its guide (the title ends the tutorial of an account of level 2).
	[Fact]
	public void NewAccountFightsTheTutorialBattleAndReachesTheLobby()
	{
		Session.Boot();
		JObject state = Session.Server.State;
		// Step "0" and level 1; only heroes 2 and 4 stay, so the account has fewer than 3. ToList
		// snapshots before removal.
		state["account"]["tutorial_step"] = "0";
		state["account"]["level"] = 1;
		foreach (JToken h in state["heroes"].Where(h => (string)h["hero_seq"] != "2" && (string)h["hero_seq"] != "4").ToList())
			h.Remove();
		foreach (JToken d in state["deck"].Where(d => (string)d["hero_seq"] != "2" && (string)d["hero_seq"] != "4").ToList())
			d.Remove();
		// Language, nickname "Hero", mentor and cancel must be passed in this order before the
		// tutorial battle starts on its own.
		Session.Do("click Language01", "click PopupUI_LanguageSet CloseWindow", "wait 3",
			"type PopupMessageBox_NickName/Anchor_Center/Panel/Input Hero", "click PopupMessageBox_NickName OnClick_Confirm", "wait 3",
			"click PopupMessageBox_MentorRegister OnClick_Close", "wait 3", "click Button_Cancel", "wait 40");
		Assert.Equal("Battle_Tutorial", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(ResultTitle));
		// The step is stored as its numeric string, hence ToString("d").
		Assert.Equal(PopupUI_Tutorial.eTutorialStep.JoinParty.ToString("d"), (string)state["account"]["tutorial_step"]);

		Session.Do("click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Assert.Equal("Tap Hero to open your party.", Session.Label(Guide));
		// The daily popup is closed before the lobby's buttons can be reached.
		Session.Do("click PopupUI_Daily OnClose", "click MainLobbyController ButtonClick_Hero", "wait 2");
		Assert.Equal("Tap a hero who is not in the party.", Session.Label(Guide));
		Session.Do("click MainLobbyController ReturnLobby", "wait 2");
		Assert.Equal("Tap Hero to open your party.", Session.Label(Guide));
		// A reboot with the same prefs path: only the server's kept step decides where the title
		// goes.
		Player.Program.Boot(Host.PrefsPath);
		Session.Do("wait 10");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Assert.Equal("Tap Hero to open your party.", Session.Label(Guide));
		Assert.Equal(PopupUI_Tutorial.eTutorialStep.JoinParty.ToString("d"), (string)state["account"]["tutorial_step"]);

		// The step's own action ends it: the hero the tutorial battle gave joins the party's empty slot.
		const string Deck = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/";
		// Cell #2 is the third hero in the table.
		Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2", "click " + Deck + "Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#2", "wait 1",
			"click HeroWindow/Anchor_Center/Panel/Bottom/Button_ChangeFormation", "wait 1");
		// Opening the formation alone does not move the step on.
		Assert.Equal(PopupUI_Tutorial.eTutorialStep.JoinParty.ToString("d"), (string)state["account"]["tutorial_step"]);
		Session.Do("click " + Deck + "Panel_PartyFormation/Formation/Panel/Formation_1 OnClick_Formation1", "wait 2");
		// Two kept heroes plus the one that joined.
		Assert.Equal(3, state["deck"].Count());
		Assert.Equal(PopupUI_Tutorial.eTutorialStep.Battle.ToString("d"), (string)state["account"]["tutorial_step"]);
		Assert.Equal("Go back to the lobby and tap Battle.", Session.Label(Guide));

		Session.Do("click MainLobbyController ReturnLobby", "wait 2", "click MainLobbyController OnClickStartBattle", "wait 2");
		Assert.Equal("Tap the first map.", Session.Label(Guide));
		Session.Do("click UICamera/NormalModeUI/Anchor_Center/PnActList/UINormalMapInfo01/Map01 OnClickButtonInMap", "wait 1",
			"click PopupUI_SelectPartyAndFriend OnClick_Enter", "wait 90", "click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK OnClickOK", "wait 8");
		Assert.Equal("Close the party window and go back to the lobby, then tap Hero.", Session.Label(Guide));
		Assert.Equal(PopupUI_Tutorial.eTutorialStep.HeroEnchant.ToString("d"), (string)state["account"]["tutorial_step"]);
		Player.Program.Boot(Host.PrefsPath);
		Session.Do("wait 10");
		// Worked: 20 exp keeps the account at level 1, so the title does not end the tutorial.
		Assert.Equal("Lv.1", Session.Label("LobbyUI/Anchor_TopLeft/LB_Level"));
		Assert.Equal("Tap Hero to enchant a hero.", Session.Label(Guide));
		Session.Boot();		// the next test's lobby is not this tutorial account's
	}
}
