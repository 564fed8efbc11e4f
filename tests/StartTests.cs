/*
 * Drives a first start from boot to the lobby through the session's click, type and wait commands.
 * It checks the nickname popup's refusals against the server's account record before a name is
 * accepted, then the promotion popup, and then the lobby labels.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void GuestSignsUpWithANicknameAndReachesTheLobby()
	{
		Session.Boot();
		// A promotion kept on the server (an image and its link) opens at sign-in, before the lobby.
		((JArray)Session.Server.State["promotions"]).Add(new JObject { ["image"] = "http://127.0.0.1/event.png", ["url"] = "http://127.0.0.1/event" });
		// After the language popup closes, a one-letter name is tried; it is refused as too short,
		// and the server's account stays uncreated (created is 0).
		Session.Do("click Language01", "click PopupUI_LanguageSet CloseWindow", "wait 3",
			"type PopupMessageBox_NickName/Anchor_Center/Panel/Input A", "click PopupMessageBox_NickName OnClick_Confirm");
		Assert.StartsWith(Localization.Get("ShortNickName"), Session.Label("PopupMessageBox_NickName/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal(0, (int)Session.Server.State["account"]["created"]);
		// A name another player has is refused.
		Session.Do("type PopupMessageBox_NickName/Anchor_Center/Panel/Input Rival", "click PopupMessageBox_NickName OnClick_Confirm", "wait 2");
		Assert.StartsWith(Localization.Get("ExistNickName"), Session.Label("PopupMessageBox_NickName/Anchor_Center/Panel/Foreground/Label_Desc"));

		// After the accepted name, the mentor register popup is closed and a cancel button
		// clicked, with waits between, so the promotion popup is open for the next check.
		Session.Do("type PopupMessageBox_NickName/Anchor_Center/Panel/Input Hero", "click PopupMessageBox_NickName OnClick_Confirm", "wait 3",
			"click PopupMessageBox_MentorRegister OnClick_Close", "wait 3", "click Button_Cancel", "wait 5");
		Assert.Equal("http://127.0.0.1/event", Session.Label("PopupUI_Promotion/Anchor_Center/Panel/LB_Link"));
		Session.Do("click PopupUI_Promotion OnClose", "wait 5");
		Session.ToLobby();
		Assert.Equal("Hero", Session.Label("LobbyUI/Anchor_TopLeft/LB_NickName"));
		Assert.Equal("Lv.10", Session.Label("LobbyUI/Anchor_TopLeft/LB_Level"));
		Assert.Equal("100000", Session.Label("LobbyUI/Anchor_Top/Parent/Panel_Top/LB_Gold"));
	}
}
