/*
 * Checks what the lobby tells and gives the player: the sign-in notice, a hero board post, the
 * guild VS help, a bought buff on the buff icon, megaphone shouts and the review gift. Each test
 * signs in on a fresh server through ToLobby with an empty seed. It reads or changes the server's
 * state directly through Account.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class NoticeTests
{
	const string Buffs = "LobbyUI/Anchor_Right/PnGlobalBuffIcon/";
	const string Message = "PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc";

	/// <summary>
	/// The live server JObject, so a write here, such as megaphone = 0 below, changes what the
	/// server answers next.
	/// </summary>
	static JObject Account => (JObject)Session.Server.State["account"];

	[Fact]
	public void SignInNoticeShowsOnceAndTheHeroBoardTakesAPost()
	{
		Session.ToLobby(s => { });
		Assert.Equal((string)Session.Server.State["notices"][0]["content"], Session.Label("PopupUI_Notice/Anchor_Center/Panel/LB_Desc"));
		Session.Do("click PopupUI_Notice OnClose");
		Assert.Null(GameObject.Find("PopupUI_Notice"));
		// Closing the notice stores 1 under this PlayerPrefs key.
		Assert.Equal(1, PlayerPrefs.GetInt("Notice00"));

		// The first hero's window opens the hero board, and the typed text is registered there as
		// a post.
		Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2",
			"click DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#0 OnClick_HeroItem", "wait 1",
			"click HeroWindow OnClickHeroCommuniy", "wait 2",
			"type PopupUI_CommunitUI/Anchor_Center/PnRoot/Input_Post Hello heroes", "click PopupUI_CommunitUI RegisterPost", "wait 2");
		Assert.Equal("1:1001", (string)Session.Server.State["board"][0]["group"]);
		Assert.Equal("Hello heroes", Session.Label("PopupUI_CommunitUI/Anchor_Center/PnRoot/PnPostList/Grid/UIHeroPost(Clone)/LbPost"));
		Assert.Equal("LV.10", Session.Label("PopupUI_CommunitUI/Anchor_Center/PnRoot/PnPostList/Grid/UIHeroPost(Clone)/LbUserLevel"));

		Session.Do("click MainLobbyController OnClick_GuildVS", "wait 2", "click UICamera/GuildVSUI OnClickGuildVSHelp");
		Assert.Equal(Localization.Get("GuildVSModeHelpTip"), Session.Label("PopupUI_HelpDesc/Anchor_Center/Panel/PN_TipList/Label"));
	}

	// A speed-up bought in the shop shows on the lobby's buff icon; a tap tells its name and time left.
	[Fact]
	public void BoughtBuffShowsOnTheLobbysBuffIcon()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickShopUI", "wait 3", "click UICamera/ShopUI/ShopAnchor_Center/PN_ShopListBG/ButtonTabShop/Tab1", "wait 1",
			"click UICamera/ShopUI/ShopAnchor_Center/PN_ShopList/ShopGrid/ShopItem(Clone)#3/BT_Buy OnClickBuy", "click PopupMessageBox_WithImage OnClick_Confirm", "wait 3");
		// 500 crystals less 10 for the buff.
		Assert.Equal(490, (int)Account["crystal"]);
		Assert.Equal(string.Format(Localization.Get("GlobalBuffTake"), "BattleSpeedUp"), Session.Label(Message));

		Session.Do("click PopupMessageBox OnClick_Confirm", "click MainLobbyController ForceReturnLobby", "wait 2", "click " + Buffs + "Bt01_ClanBuff OnClick", "wait 0.5");
		// The tooltip texts are built with the game's own localized formats, so these checks hold
		// in any language.
		Assert.Equal(string.Format(Localization.Get("GlobalBuffTooltipTitle"), "BattleSpeedUp"), Session.Label("LobbyUI/Anchor_Center/PnGlobalBuffToolTip/LbTitle"));
		Assert.Equal(string.Format(Localization.Get("GlobalBuffTooltipCool"), 0, 0, 59), Session.Label("LobbyUI/Anchor_Center/PnGlobalBuffToolTip/LbCool"));
	}

	// The megaphone icon sends a shout to every chat client; the server refuses once none are left.
	[Fact]
	public void MegaphoneFromTheBuffIconShoutsInTheChat()
	{
		Session.ToLobby(s => { });
		Assert.Equal("3", Session.Label(Buffs + "Buff03/LbCount"));
		Session.Do("click LobbyUI OnClickChat", "wait 6", "click PopupUI_Chat OnClick_Close", "wait 1",
			"click " + Buffs + "Buff03 OnClick", "type PopupUI_InputBox/Anchor_Center/PN_InputBox/InputBox Hear me all", "click PopupUI_InputBox OnClickConfirm", "wait 2");
		// The shout carries the sender's nickname, Hero, straight before its text. WaitFor gives
		// the relay time, and the null check covers the popup not being there yet.
		Session.WaitFor(() => Session.Label("PopupUI_ChatTopMegaphone/AnchorTopRight/PN_ChatTopMegaphone/LB_ChatTop")?.EndsWith("HeroHear me all") == true);
		Assert.Equal(2, (int)Account["megaphone"]);
		Assert.Equal("2", Session.Label(Buffs + "Buff03/LbCount"));
		Assert.EndsWith("HeroHear me all", Session.Label("PopupUI_ChatTopMegaphone/AnchorTopRight/PN_ChatTopMegaphone/LB_ChatTop"));

		// The count is zeroed only on the server, so the client still shows 2 and sends the shout.
		// The server refuses it, and the label stays at 2.
		Account["megaphone"] = 0;
		Session.Do("click " + Buffs + "Buff03 OnClick", "type PopupUI_InputBox/Anchor_Center/PN_InputBox/InputBox Again", "click PopupUI_InputBox OnClickConfirm", "wait 2");
		Assert.Equal("2", Session.Label(Buffs + "Buff03/LbCount"));
	}

	[Fact]
	public void ReviewGiftIsGivenOnce()
	{
		Session.ToLobby(s => { });
		// Counted first, so the gift shows as exactly one more mail.
		int mail = ((JArray)Session.Server.State["mail"]).Count;
		Session.Do("click LobbyUI OnClickConfiguration", "click PopupUI_Configuration OnClickReview", "wait 1");
		Assert.Equal(mail + 1, ((JArray)Session.Server.State["mail"]).Count);
		// A second tap is answered with HasReviewGift and adds no mail.
		Session.Do("click PopupUI_Configuration OnClickReview", "wait 1");
		Assert.Equal(Localization.Get("HasReviewGift"), Session.Label(Message));
		Assert.Equal(mail + 1, ((JArray)Session.Server.State["mail"]).Count);
	}
}
