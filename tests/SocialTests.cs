/*
 * Drives friends, friend visits, mentors, chat and mail through the lobby's screens. After each
 * step it checks the server's id lists, account counts and labels. Ids reads a server array in
 * order, so each assertion also fixes the order of the ids. Most tests sign in through ToLobby
 * with an empty seed. The mentor test boots and signs in by hand, since its sign-in goes through
 * the mentor popup instead of closing it.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class SocialTests
{
	const string Friends = "UICamera/FriendMngUI/FriendUI_AnchorCenter/";
	/// <summary>
	/// Without a #n suffix this is the first friend row; #1 picks the second.
	/// </summary>
	const string FriendRow = Friends + "PN_FriendMngBody/PN_FriendList/ItemPrefab(Clone)";
	const string Find = Friends + "PN_FindGameFriend/";
	const string Mentees = Friends + "PN_RecomendFriend/";

	static string[] Ids(string key) => Session.Server.State[key].Select(t => (string)t).ToArray();

	[Fact]
	public void FriendsGetAHeartAreRemovedFoundRequestedAndAccepted()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickFriendMng", "wait 2");
		Assert.Equal("Friend display: 8, Buddy", Session.Label(FriendRow + "/LBFriendName"));

		Session.Do("click " + FriendRow + "/Buttons/BT_GiveFriendHeart OnClickSendHeart", "click PopupMessageBox OnClick_Confirm", "wait 1");
		Assert.Equal(51, (int)Session.Server.State["account"]["heart"]);
		// The row now shows the time until the next heart can be sent.
		Assert.Equal("23:59", Session.Label(FriendRow + "/Buttons/LbGiveFriendHeart"));

		Session.Do("click " + FriendRow + "/BT_DeleteFriend OnClickRemoveFriend", "click PopupMessageBox OnClick_Confirm", "wait 1");
		// Buddy's row was the first, so removing it leaves Rival, whose id is 20001.
		Assert.Equal(new[] { "20001" }, Ids("friends"));
		// dump answers with the object's name and its quoted text.
		Assert.Equal("LBFriendName \"Friend display: 12, Rival\"", Session.Do("dump " + FriendRow + "/LBFriendName"));

		// The find tab: the recommended players and the one who asked to be a friend.
		Session.Do("click " + Friends + "PN_FriendMngMain/FriendTabs/Tab1", "wait 1");
		// One request waits; accepting it appends 20004 after 20001, and the count drops to 0.
		Assert.Equal("1 / 50", Session.Label(Find + "LB_WaitAcceptFriendCount"));
		Session.Do("click " + Find + "PN_WaitAcceptFrList/WaitAcceptFrGrid/ItemPrefab(Clone) OnClickAcceptFriend", "wait 1");
		Assert.Equal(new[] { "20001", "20004" }, Ids("friends"));
		Assert.Equal("0 / 50", Session.Label(Find + "LB_WaitAcceptFriendCount"));

		// TrimEnd drops the trailing slash, so the click goes to the find panel itself.
		Session.Do("type " + Find + "FindFriend/InputFindFriend Bud", "click " + Find.TrimEnd('/') + " OnClickFindFriend", "wait 1");
		string found = Find + "PN_RecomendFrList/RecomendFrGrid/ItemPrefab(Clone)";
		Assert.Equal("Friend display: 8, Buddy", Session.Label(found + "/LBFriendName"));
		Session.Do("click " + found + " OnClickFriendRec", "click PopupMessageBox OnClick_Confirm", "wait 1");
		// Found again by name, Buddy gets a request, which is stored under its id 20002.
		Assert.Equal(new[] { "20002" }, Ids("sent_requests"));

		// A friend already: the search says so.
		Session.Do("type " + Find + "FindFriend/InputFindFriend Rival", "click " + Find.TrimEnd('/') + " OnClickFindFriend", "wait 1");
		// Searching for Rival, still a friend, shows the error in place of a result.
		Assert.Equal(Localization.Get("FriendErrorMyFriend"), Session.Label(Find + "PN_RecomendFriend/LBFriendNotFound"));
	}

	// Rival (the second friend) is visited: the deck, the guild, the heroes.
	[Fact]
	public void AFriendsDeckAndHeroesAreVisited()
	{
		Session.ToLobby(s => { });
		// The visit asks for confirmation before the visit screen loads.
		Session.Do("click LobbyUI OnClickFriendMng", "wait 2", "click " + FriendRow + "#1 OnClickVisitFriend", "click PopupMessageBox OnClick_Confirm", "wait 2");
		Assert.Equal("Rival", Session.Label("UICamera/FriendVisitUI/FriendVisitMain/Anchor_Top/PnAccountInfo/Label_Name"));
		Assert.Equal("LV12", Session.Label("UICamera/FriendVisitUI/FriendVisitMain/Anchor_Center/UnitInfo0/Label_Level"));
		Assert.Equal("Profile guild: Stand-ins", Session.Label("UICamera/FriendVisitUI/FriendVisitMain/Anchor_Top/PnAccountInfo/Label_Guild"));

		Session.Do("click UICamera/FriendVisitUI OnClickFriendHeroList", "wait 2");
		Assert.Equal("3", Session.Label("PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroList/Label_HeroCount"));
		const string View = "PopupUI_FriendHeroView/Anchor_Center/PnHeroView/HeroView/";
		Assert.Equal("Level: 12", Session.Label(View + "Panel_Center/Label_Level"));
		// The seed's Archer: its medicines, and the max hp of its armor (30) and champion badge (5).
		Assert.Equal("Medicine friend visit info: 4, 0, 2, 15, 15, 15", Session.Label(View + "Panel_Center/Label_MendicineInfo"));
		Assert.Equal("Add item stat text: 1936, 35", Session.Label(View + "Left/HeroStat_Value/Label_Value_6"));

		// The view is a screen of the lobby's stack (its close button hidden): the back returns to the visit, once the sign-in's notices are closed.
		Session.Do("click PopupUI_MonthEvent OnClose", "click PopupUI_Notice OnClose", "click PopupUI_Daily OnClose", "click MainLobbyController ReturnLobby", "wait 1");
		Assert.Equal("Rival", Session.Label("UICamera/FriendVisitUI/FriendVisitMain/Anchor_Top/PnAccountInfo/Label_Name"));
		// Label gives null once the hero view is closed.
		Assert.Null(Session.Label(View + "Panel_Center/Label_Level"));
	}

	[Fact]
	public void AMentorIsRegisteredAndMenteesAreAcceptedAndRemoved()
	{
		// Boot is used instead of ToLobby, so applicants is set on the new server before the
		// sign-in and the mentor popup is filled in rather than closed.
		Session.Boot();
		Session.Server.State["applicants"] = new JArray("20004");
		Session.Do("click Language01", "click PopupUI_LanguageSet CloseWindow", "wait 3",
			"type PopupMessageBox_NickName/Anchor_Center/Panel/Input Hero", "click PopupMessageBox_NickName OnClick_Confirm", "wait 3",
			"type PopupMessageBox_MentorRegister/Anchor_Center/Panel/Input Nobody", "click PopupMessageBox_MentorRegister OnClick_Register", "click PopupMessageBox OnClick_Confirm", "wait 1");
		// An unknown mentor name is refused, and the popup stays open for a second name.
		Assert.Equal(Localization.Get("ErrorNoFoundMentor"), Session.Label("PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc"));
		Session.Do("click PopupMessageBox OnClick_Confirm",
			"type PopupMessageBox_MentorRegister/Anchor_Center/Panel/Input Rival", "click PopupMessageBox_MentorRegister OnClick_Register", "click PopupMessageBox OnClick_Confirm", "wait 3",
			"click Button_Cancel", "wait 5");
		// The mentor list holds the name, not an id.
		Assert.Equal(new[] { "Rival" }, Ids("mentor"));

		Session.Do("click LobbyUI OnClickFriendMng", "wait 2", "click " + Friends + "PN_FriendMngMain/FriendTabs/Tab4", "wait 1",
			"click " + Mentees + "PN_ApplicantList/ItemPrefab(Clone) OnClickAcceptFriend", "wait 1");
		// The seed's mentee 20003, then the accepted applicant 20004; the applicant list is
		// emptied.
		Assert.Equal(new[] { "20003", "20004" }, Ids("mentees"));
		Assert.Empty(Ids("applicants"));

		// The first mentee row, 20003, is removed, and the remaining row shows 20004 as Stranger.
		Session.Do("click " + Mentees + "PN_FriendList/ItemPrefab(Clone) OnClickRemoveFriend", "click PopupMessageBox OnClick_Confirm", "wait 1");
		Assert.Equal(new[] { "20004" }, Ids("mentees"));
		Assert.Equal("LBFriendName \"Friend display: 15, Stranger\"", Session.Do("dump " + Mentees + "PN_FriendList/ItemPrefab(Clone)/LBFriendName"));
	}

	[Fact]
	public void ChatGoesThroughTheRelayAndCompletesTheChatStoryQuest()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickChat", "wait 6");
		Assert.Equal("Chat move channel: 1", Session.Label("PopupUI_Chat/ChatPanel/BT_MoveChannel/Label"));

		// Typed into the chat field and submitted (the keyboard's return).
		Session.Do("type PopupUI_Chat/ChatPanel/NormalInput/Input hello all", "click PopupUI_Chat/ChatPanel/NormalInput/Input Submit");
		// The chat line is the sender's nickname, Hero, then the text. WaitFor gives the relay
		// machine time while game time runs on.
		Session.WaitFor(() => Session.Label("PopupUI_Chat/ChatPanel/ChatBodyPanel/DragObj/ChatList")?.EndsWith("Herohello all") == true);
		Session.Do("wait 2");
		Assert.EndsWith("Herohello all", Session.Label("PopupUI_Chat/ChatPanel/ChatBodyPanel/DragObj/ChatList"));
		// The server's last story quest now has complate set to 1.
		Assert.Equal(1, (int)Session.Server.State["story_quests"].Last()["complate"]);
		// The chat quest's completion: its text and reward, then the quest screen lists it done (the second content).
		Assert.Equal("Say something in the chat", Session.Label("PopupMessageBox_QuestComplete/Anchor_Center/Panel/Foreground/Label_Desc"));
		Assert.Equal("Quest reward: 5", Session.Label("PopupMessageBox_QuestComplete/Anchor_Center/Panel/Foreground/Label_Reward"));
		Session.Do("click PopupMessageBox_QuestComplete OnClose", "click PopupUI_Chat OnClick_Close", "wait 1", "click MainLobbyController OnClickStoryQuest", "wait 2",
			"click UICamera/QuestUI/Anchor_Center/PN_Center/RootQuestContentList/PN_QuestContentDragList/ItemPrefab(Clone)#1", "wait 1");
		Assert.Equal("Say something in the chat(1/1)", Session.Label("UICamera/QuestUI/Anchor_Center/PN_Center/RootQuestItemList/PN_QuestItemDragList/ItemPrefab(Clone)/LB_QuestDes"));
	}

	[Fact]
	public void MailGiftsAreTakenOneByOneAndHeartsAllAtOnce()
	{
		Session.ToLobby(s => { });
		Session.Do("click LobbyUI OnClickMessageBox", "wait 2");
		const string List = "PopupUI_MessageBox/Anchor_Center/PnRoot/";
		Assert.Equal("GM", Session.Label(List + "PN_DragMessage/MessageGrid/MessageItem(Clone)/LB_Sender"));
		string mails = Session.Do("dump " + List + "PN_DragMessage");
		foreach (string body in new[] { "A present from the game", "A gift for your first steps", "Your daily check reward" })
			Assert.Contains("LB_Body \"" + body + "\"", mails);
		// Kept 7 days from the server's start: the time left, hours and minutes.
		Assert.Equal("167:59", Session.Label(List + "PN_DragMessage/MessageGrid/MessageItem(Clone)/LB_CoolTime"));

		Session.Do("click " + List + "PN_DragMessage/MessageGrid/MessageItem(Clone) OnClickTake", "wait 1");
		Assert.Equal("x1000", Session.Label("PopupMessageBox_TakeItem/Anchor_Center/Panel/LB_ItemCount"));
		// 100000 gold plus the 1000 taken.
		Assert.Equal(101000, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal("101000", Singleton<AccountInfo>.instance.Account.Gold);
		// The daily check's mail gives the crystals its row (ResMessage 11/1) names.
		Session.Do("click PopupMessageBox_TakeItem OnClose");
		// The second row is checked to be the daily check's mail before it is taken.
		Assert.Contains("LB_Body \"Your daily check reward\"", Session.Do("dump " + List + "PN_DragMessage/MessageGrid/MessageItem(Clone)#1"));
		Session.Do("click " + List + "PN_DragMessage/MessageGrid/MessageItem(Clone)#1 OnClickTake", "wait 1");
		Assert.Equal("Crystal", Session.Label("PopupMessageBox_TakeItem/Anchor_Center/Panel/LB_ItemName"));
		// 500 crystals plus 10 from the daily check's mail.
		Assert.Equal(510, (int)Session.Server.State["account"]["crystal"]);

		Session.Do("click " + List + "ButtonTab02 OnClickHeartBox");
		Assert.Equal("A heart from a friend", Session.Label(List + "PN_DragMessage/MessageGrid/MessageItem(Clone)/LB_Body"));
		// Take all on the heart tab removes the mails with item_index 3, while the one with 2
		// stays on the server.
		Session.Do("click " + List + "BT_MessageTakeAll OnClickTakeAll", "wait 1");
		Assert.Equal(51, (int)Session.Server.State["account"]["heart"]);
		Assert.Equal("51", Singleton<AccountInfo>.instance.Account.Heart);
		Assert.DoesNotContain(Session.Server.State["mail"], m => (int)m["item_index"] == 3);
		Assert.Contains(Session.Server.State["mail"], m => (int)m["item_index"] == 2);
	}
}
