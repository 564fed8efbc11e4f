/*
 * Drives the weekly dungeon, the infinite tower and the event dungeon through their screens with
 * scripted clicks and waits. It then checks both what the client labels show and what the server's
 * account and records hold. Each test starts from the lobby through Session.ToLobby, whose
 * callback edits the starting state. Baseline values are read before a fight and compared after it
 * through Account. Fights are waited out with long fixed waits, so every later assertion assumes
 * the result panel is already up.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
	const string ResultTitle = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle";
	const string ResultOK = "click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK OnClickOK";

	/// <summary>
	/// Read anew from the server state on every access, so a value read after a fight is what the
	/// server stored by then.
	/// </summary>
	static JObject Account => (JObject)Session.Server.State["account"];

	// The day's boss (Friday to Sunday: the one the user picks) is fought; its stone, a ticket and gold are reported and shown back
	// on the screen, which then closes the day's levels.
	[Fact]
	public void WeeklyDungeonBossIsFoughtAndItsStoneIsReported()
	{
		Session.ToLobby(s => s["account"]["level"] = 25);
		// Taken before the fight so the reward is checked as a difference: exactly 100 gold must
		// be added.
		long gold = (long)Account["gold"];
		Session.Do("click LobbyUI OnClickStartVS", "wait 1", "click ModeUI OnClickModeWeekyDungeonUI", "wait 2",
			"click ModeWeeklyDungeonUI/PnDungeonMain/WeeklyMonsterList/BossTypeSelectGroup OnClick_DefBoss");
		Assert.True(EnterWeekly.isEnabled);
		// DayOfWeek counts Sunday as 0, so Monday to Thursday map to stones 0 to 3 (Wednesday, 3,
		// gives 2, ranged_stone). Friday to Sunday fall to 0, the defence boss picked by
		// OnClick_DefBoss.
		int day = (int)Singleton<AccountInfo>.instance.serverTime.DayOfWeek, boss = day >= 1 && day <= 4 ? day - 1 : 0;
		Session.Do("click ModeWeeklyDungeonUI/PnDungeonMain/SummonStone/BT_Enter OnClick_Enter", "wait 1",
			"click PopupUI_SelectPartyAndBoss OnClick_Enter", "wait 1", "click PopupMessageBox OnClick_Confirm", "wait 90");
		Assert.Equal("Battle_WeeklyDungeon", Application.loadedLevelName);
		// The title carries a colour tag before the localized win text, so the tag is part of the
		// expected string.
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(ResultTitle));
		// The heroes' exp before and after (the mode gives them none).
		Assert.Equal("8100 -> 8100", Session.Label("UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResulUnit(Clone)/BattleResultParty/Formation/Formation_1/LB_Exp"));
		Assert.Equal(gold + 100, (long)Account["gold"]);
		string[] stones = { "defence_stone", "melee_stone", "ranged_stone", "heal_stone" };
		// Exactly one stone, the one at index boss, must have risen to 1; the other three stay 0.
		for (int i = 0; i < stones.Length; i++)
			Assert.Equal(i == boss ? 1 : 0, (int)Account[stones[i]]);
		Assert.Equal(1, (int)Account["exchange_ticket"]);

		Session.Do(ResultOK, "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		// Stone slots are numbered from 1, so boss 2 reads SummonStoneItem03.
		Assert.Equal("X1", Session.Label("ModeWeeklyDungeonUI/PnDungeonMain/SummonStone/SummonStoneItem0" + (boss + 1) + "/LB_Ambount"));
		Assert.False(EnterWeekly.isEnabled);
		// Session.Do answers a click on a disabled button with this refusal string instead of
		// running it, and no party popup may open.
		Assert.Equal("refused: BT_Enter is disabled", Session.Do("click ModeWeeklyDungeonUI/PnDungeonMain/SummonStone/BT_Enter"));
		Assert.Null(GameObject.Find("PopupUI_SelectPartyAndBoss"));
	}

	/// <summary>
	/// Looked up on each use, because the battle and lobby scenes replace each other during the
	/// test; if the button is absent, GameObject.Find gives null and GetComponent throws.
	/// </summary>
	static UIButton EnterWeekly => GameObject.Find("ModeWeeklyDungeonUI/PnDungeonMain/SummonStone/BT_Enter").GetComponent<UIButton>();

	// Only the floors up to the one to climb are open; clearing it spends a key and opens the next floor.
	[Fact]
	public void InfiniteTowerFloorIsClearedAndTheNextOpens()
	{
		Session.ToLobby(s => s["account"]["level"] = 25);
		long keys = (long)Account["game_key"];
		// Stage02 lies past the current floor, so tapping it must leave the floor label at 1 and
		// open no start popup.
		Session.Do("click LobbyUI OnClickStartVS", "wait 1", "click ModeUI OnClickInfiniteTowerUI", "wait 2",
			"click ModeInfiniteTower/Anchor_Center/Stage02 OnClickStage", "wait 1");
		Assert.Equal(string.Format(Localization.Get("LayerCount"), 1), Session.Label("ModeInfiniteTower/Anchor_Center/LB_CurrentFloor"));
		Assert.Null(GameObject.Find("PopupUI_InfiniteTowerStart"));

		Session.Do("click ModeInfiniteTower/Anchor_Center/Stage01 OnClickStage", "wait 1",
			"click PopupUI_InfiniteTowerStart OnClick_Confirm", "wait 90");
		Assert.Equal("Battle_InfiniteTower", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(ResultTitle));
		// Clearing floor 1 stores 2, the next floor to climb, and spends exactly one key.
		Assert.Equal(2, (int)Account["infinite_tower"]);
		Assert.Equal(keys - 1, (long)Account["game_key"]);

		Session.Do(ResultOK, "wait 8");
		Assert.Equal(string.Format(Localization.Get("LayerCount"), 2), Session.Label("ModeInfiniteTower/Anchor_Center/LB_CurrentFloor"));
	}

	// The lobby learns the event is open; its dungeon is fought through the story start and end, which count the day's clears.
	[Fact]
	public void EventDungeonIsFoughtAndItsClearCounted()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI/Anchor_Right/Bt_EventDungeon OnClickEventDungeonUI", "wait 2");
		// Formatted as clears so far and the daily limit, 0 of 3 here.
		Assert.Equal(string.Format(Localization.Get("EventClearCount"), 0, 3), Session.Label("EventDungeonUI/PnDungeonMain/LevelSelectGroup/LB_RemainedCount"));

		Session.Do("click EventDungeonUI/PnDungeonMain/RewardGroup/BT_Enter OnClick_Enter", "wait 1", "click PopupUI_SelectPartyAndEvent OnClick_Enter", "wait 90");
		Assert.Equal("Battle_EventDungeon", Application.loadedLevelName);
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label(ResultTitle));
		Assert.Equal(1, (int)Session.Server.State["records"]["event_dungeon"]["clear"]);

		Session.Do(ResultOK, "wait 8");
		Assert.Equal(string.Format(Localization.Get("EventClearCount"), 1, 3), Session.Label("EventDungeonUI/PnDungeonMain/LevelSelectGroup/LB_RemainedCount"));
	}

	// With the day's clears used up the dungeon is not entered.
	[Fact]
	public void EventDungeonRefusesEntryOnceTheClearsAreUsed()
	{
		// A clear count of 3 meets the limit of 3, so entering shows the notice and never opens
		// the party popup.
		Session.ToLobby(s => s["records"]["event_dungeon"] = new JObject { ["clear"] = 3 });
		Session.Do("click LobbyUI/Anchor_Right/Bt_EventDungeon OnClickEventDungeonUI", "wait 2",
			"click EventDungeonUI/PnDungeonMain/RewardGroup/BT_Enter OnClick_Enter", "wait 1");
		Assert.Equal(string.Format(Localization.Get("EventDungeonNotice04"), 3), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Null(GameObject.Find("PopupUI_SelectPartyAndEvent"));
	}
}
