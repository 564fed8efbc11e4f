/*
 * Each test plays the game through Session.Do, which clicks, types, waits and dumps by UI path,
 * and then reads labels and the server's JSON state. Tests edit Session.Server.State directly to
 * set up cases that the UI cannot reach, such as a guild grade, a held server clock or a restored
 * account. The speed-hack test ends with Session.Boot, as the tutorial test in BattleTests does,
 * so the next test's lobby is not the jailed account.
 */
using UnityEngine;
using Xunit;

public class AccountTests
{
	/// <summary>
	/// Prefix of the shared message popup's panel; the tests append Button_Confirm to dismiss it or
	/// Foreground/Label_Desc to read its text.
	/// </summary>
	const string Box = "PopupMessageBox/Anchor_Center/Panel/";

	// Withdrawal from the options screen (refused to a guild master), then the next sign-in restores the account.
	[Fact]
	public void WithdrawnAccountIsRestoredAtTheNextSignIn()
	{
		Session.ToLobby();
		Session.Do("click LobbyUI OnClickConfiguration", "click PopupUI_Configuration OnClickWithdrawal", "click " + Box + "Button_Confirm", "wait 2");
		Assert.Equal(Localization.Get("ErrorAccountCantOutMaster"), Session.Label(Box + "Foreground/Label_Desc"));
		// The refusal leaves the account untouched: account_state is still 0.
		Assert.Equal(0, (int)Session.Server.State["account"]["account_state"]);

		Session.Do("click " + Box + "Button_Confirm");
		// Setting the first guild member's grade to 1 on the server is what lets the same
		// withdrawal go through on the second try.
		Session.Server.State["guild"]["members"][0]["membergrade"] = 1;
		Session.Do("click PopupUI_Configuration OnClickWithdrawal", "click " + Box + "Button_Confirm", "wait 3");
		Assert.Equal(1, (int)Session.Server.State["account"]["account_state"]);
		// Right after the withdrawal, the restore prompt is already showing; confirming it (below)
		// sets account_state back to 0.
		Assert.Equal(Localization.Get("AccountRestore"), Session.Label(Box + "Foreground/Label_Desc"));

		Session.Do("click " + Box + "Button_Confirm", "wait 2");
		Assert.Equal(0, (int)Session.Server.State["account"]["account_state"]);
		Session.Do("click " + Box + "Button_Confirm", "wait 5");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Assert.Equal("Hero", Session.Label("LobbyUI/Anchor_TopLeft/LB_NickName"));
	}

	// A speed hack found at a story battle's end (the device's clock ran 4.5 s while the server's, held, moved 1 s)
	// blocks the account at the next sign-in; the sign-in after lands in prison.
	[Fact]
	public void SpeedHackedPlayerIsBlockedAndJailedAtTheNextSignIn()
	{
		Session.ToLobby(s => { });
		System.DateTime now = System.DateTime.Now;
		// The server's clock is held as a fixed string in this format, so it moves only when the
		// test rewrites it.
		Session.Server.State["time"] = now.ToString("yyyy-MM-dd HH:mm:ss");
		Session.Do("click MainLobbyController OnClickStartBattle", "wait 2", "click UICamera/NormalModeUI/Anchor_Center/PnActList/UINormalMapInfo01/Map01 OnClickButtonInMap",
			"wait 1", "click PopupUI_SelectPartyAndFriend OnClick_Enter", "wait 1");
		// A real sleep, because the device clock has to run on its own while the held server time
		// is moved forward by just 1 s.
		System.Threading.Thread.Sleep(4500);
		Session.Server.State["time"] = now.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss");
		Session.Do("wait 90", "click UIMsgCamera/BattleMsgNormalAnchor/ResultParent/BtnOK OnClickOK", "wait 8");
		Session.Server.State.Remove("time");
		// HTime "1" is the pending-hack flag left by the battle's end; the restart through level 0
		// is the next sign-in that consumes it and resets it to "0".
		Assert.Equal("1", EncryptedPlayerPrefs.GetString("HTime"));
		Application.LoadLevel(0);
		Session.Do("wait 8");
		Assert.Equal("MainLobby", Application.loadedLevelName);
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("HTime"));
		Assert.NotEqual("", (string)Session.Server.State["account"]["prison_end_time"]);
		// The first sign-in only records prison_end_time; the prison popup's text is expected only
		// at the sign-in after.
		Assert.Null(Session.Label("PopupUI_Prison/Anchor_Center/Panel/LB_Desc"));

		Application.LoadLevel(0);
		Session.Do("wait 8");
		Assert.Equal(Localization.Get("PrisonDesc"), Session.Label("PopupUI_Prison/Anchor_Center/Panel/LB_Desc"));
		Session.Boot();
	}

	// Options: sound switch kept in the prefs; a coupon brings mail once, with its text; the second use is refused.
	[Fact]
	public void OptionsSwitchSoundAndACouponIsUsedOnce()
	{
		Session.ToLobby();
		Session.Do("click LobbyUI OnClickConfiguration", "click PopupUI_Configuration OnClickBGM");
		Assert.Equal(Localization.Get("Off"), Session.Label("PopupUI_Configuration/Anchor_Center/Panel/BT_BGM/Label"));
		// The default of 1 means a 0 proves the switch wrote the key.
		Assert.Equal(0, PlayerPrefs.GetInt("OptionBGM", 1));
		// The second click switches BGM back on.
		Session.Do("click PopupUI_Configuration OnClickBGM");

		int mail = ((Newtonsoft.Json.Linq.JArray)Session.Server.State["mail"]).Count;
		Session.Do("click PopupUI_Configuration OnClickCoupon", "type PopupMessageBox_Coupon/Anchor_Center/Panel/Foreground/InputBox ABCD-1234-EFGH", "click PopupMessageBox_Coupon OnConfirm", "wait 2");
		Assert.Equal(Localization.Get("CouponComplete"), Session.Label(Box + "Foreground/Label_Desc"));
		Assert.Equal(mail + 1, ((Newtonsoft.Json.Linq.JArray)Session.Server.State["mail"]).Count);

		// The same code typed without dashes is still refused as already used.
		Session.Do("click " + Box + "Button_Confirm", "click PopupUI_Configuration OnClickCoupon", "type PopupMessageBox_Coupon/Anchor_Center/Panel/Foreground/InputBox ABCD1234EFGH", "click PopupMessageBox_Coupon OnConfirm", "wait 2");
		Assert.Equal(Localization.Get("ErrorCouponUsed"), Session.Label(Box + "Foreground/Label_Desc"));
		Session.Do("click " + Box + "Button_Confirm", "click PopupMessageBox_Coupon OnCancel", "click PopupUI_Configuration OnClose");
		// Session.Do returns the dump's text, so the new mail's body is checked by substring.
		Assert.Contains("LB_Body \"Your coupon's reward\"", Session.Do("click LobbyUI OnClickMessageBox", "wait 2", "dump PopupUI_MessageBox/Anchor_Center/PnRoot/PN_DragMessage"));
	}
}
