using UnityEngine;
using Xunit;

public class TowerAttackTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResultSCMode(Clone)/Parent";

	const string Screen = "UICamera/ModeSpaceCreviceUI/Anchor_Center/";

	// Space crevice tower attack: the heaven camp's first open layer is chosen, the party fights the layer's three areas,
	// the clear is reported (the camp's layer opens on the server) and the result shows the layer and the time; OK goes back to the lobby.
	// The space crevice screen then shows the layer and the clear time, after a restart too; the day's one entry is used up.
	[Fact]
	public void TowerLayerIsClearedReportedAndShown()
	{
		// One entry a day, so the entry at the end is refused.
		Session.ToLobby(s => s["records"]["tower_attack"]["max_count"] = 1);
		Session.Do("click MainLobbyController OnClickSCMode", "wait 2");
		Assert.Equal(string.Format(Localization.Get("LayerCount"), 0), Session.Label(Screen + "Bt_Heaven/LB_Stage"));
		Session.Do("click UICamera/ModeSpaceCreviceUI OnClickHeavenTower", "wait 1");
		Assert.Equal(string.Format(Localization.Get("LayerCount"), 1), Session.Label("PopupUI_SCModeTower/Anchor_Center/PnCenter/PN_LayerItem/TowerLayer03/LB_Layer"));
		// The long wait covers the whole battle of the layer's three areas.
		Session.Do("click PopupUI_SCModeTower OnClickEnter", "wait 1", "click PopupUI_SelectPartyAndHeros OnClick_Enter", "wait 200");
		Assert.Equal("Battle_TowerAttack", Application.loadedLevelName);
		Assert.Equal(string.Format(Localization.Get("SCModeResultEnd"), 1), Session.Label(Result + "/PN_ItemListBG/LB_Result"));
		// Minutes, then two-digit seconds.
		Assert.Matches(@"^\d+ : \d\d$", Session.Label(Result + "/PN_ItemListBG/LB_Time"));
		Assert.Equal("[00FF00]" + Localization.Get("MissionWin"), Session.Label("UIMsgCamera/BattleMsgNormalAnchor/ResultParent/PnBattleResulUnit_SCMode(Clone)/LeftTitle/Label_PartyTitle"));
		Assert.Equal(1, (int)Session.Server.State["records"]["tower_attack"]["camp_level_1"]);

		// The clear time kept (the seconds the end reported: the result's clock may show a second less).
		int sec = int.Parse((string)Session.Server.State["records"]["tower_attack"]["play_time_camp_level_1"]);
		Assert.True(sec > 0);
		// Built the same way as the screen's clock: 75 seconds give "1:15".
		string time = string.Format(Localization.Get("ClearTime"), sec / 60 + ":" + (sec % 60).ToString("D2"));

		Session.Do("click " + Result + " OnClickOK", "wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		// The second pass runs after the restart below, so the layer and time must survive it.
		for (int i = 0; i < 2; i++)
		{
			Session.Do("click MainLobbyController OnClickSCMode", "wait 2");
			Assert.Equal(string.Format(Localization.Get("LayerCount"), 1), Session.Label(Screen + "Bt_Heaven/LB_Stage"));
			Assert.Equal(string.Format(Localization.Get("LayerCount"), 0), Session.Label(Screen + "Bt_Hell/LB_Stage"));
			Assert.Equal(time, Session.Label(Screen + "LB_ClearTime"));
			// Scene 0 starts the game over; the wait and the closed notices bring back the lobby.
			Application.LoadLevel(0);
			Session.Do("wait 8", "click PopupUI_MonthEvent OnClose", "click PopupUI_Notice OnClose");
		}
		// With the day's one entry used, entering the hell tower is refused with this notice.
		Session.Do("click MainLobbyController OnClickSCMode", "wait 2", "click UICamera/ModeSpaceCreviceUI OnClickHellTower", "wait 1", "click PopupUI_SCModeTower OnClickEnter");
		Assert.Equal(Localization.Get("SCModeNotice05"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
	}
}
