using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuildTests
{
	const string Info = "PopupUI_GuildInfo/Anchor_Center/PN_GuildInfo/";
	const string Members = Info + "PN_GuildUserList/GuildUserListGrid/";
	const string Grade = "PopupUI_GuildInfo/Anchor_Center/Popup_VisitUser/GuildButtonSet/";
	const string Ok = "click PopupMessageBox/Anchor_Center/Panel/Button_Confirm";
	const string Message = "PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc";

	// Signed in on a day without the dominion war (leaving and kicking are refused on its day), the guild screen open.
	static void ToGuild(Action<Newtonsoft.Json.Linq.JObject> seed = null)
	{
		// The war day is set to tomorrow, so today is never it. The modulo wraps Saturday (6) to
		// "0", and the value is stored as a string.
		Session.ToLobby(s => { s["dominion_week"] = ((int)(DateTime.Now.DayOfWeek + 1) % 7).ToString(); seed?.Invoke(s); });
		Session.Do("click MainLobbyController OnClickGuildUI", "wait 2");
	}

	// The path of the list row (NAME#N) whose label reads text.
	static string Row(string grid, string label, string text)
	{
		// TrimEnd drops the trailing slash the path constants keep for concatenation, since Find
		// takes the bare path. First throws when no shown row has the text.
		Transform row = GameObject.Find(grid.TrimEnd('/')).transform.Cast<Transform>().First(t => t.gameObject.activeSelf && t.FindChild(label).GetComponent<UILabel>().text == text);
		// N counts only shown siblings of the same name, so hidden rows never shift it. Example: a
		// match in the second shown ItemPrefab(Clone) gives "ItemPrefab(Clone)#1".
		return grid + row.name + "#" + row.parent.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name == row.name).ToList().IndexOf(row);
	}

	// The labels of a list's shown rows.
	static string[] Shown(string grid, string label) =>
		GameObject.Find(grid.TrimEnd('/')).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.FindChild(label).GetComponent<UILabel>().text).ToArray();

	/// <summary>
	/// Each member reads "nickname:grade", e.g. "Guest:2,Rival:0". Grade 0 is the master's: Rival,
	/// once made master, reads 0.
	/// </summary>
	static string Grades() => string.Join(",", Session.Server.State["guild"]["members"].Select(m => (string)m["nickname"] + ":" + m["membergrade"]));

	[Fact]
	public void MasterGivesHeartsPromotesAndKicksAMemberSetsTheNoticeAndOpensThePresent()
	{
		ToGuild();
		Assert.Equal("Stand-ins", Session.Label(Info + "GuildInfo/GuildInfoBase/LB_GuildName"));
		Session.Do("click " + Info + "GuildInfo/GuildSendHeart/BT_SendHeart2 OnClickSendHeart2", "wait 1");
		// The guild count and the account's hearts are both checked, from the screen and from the
		// server.
		Assert.Equal("110", Session.Label(Info + "GuildInfo/GuildHeart/LB_GuildHeartCount"));
		Assert.Equal(40, (int)Session.Server.State["account"]["heart"]);

		Session.Do("click " + Row(Members, "LB_UserName", "Rival"), "click " + Grade + "BtChangeGrade02", "wait 0.5", Ok, "wait 1");
		// Only the text before the first format placeholder is compared, so the filled-in names
		// and grade are not checked.
		Assert.StartsWith(Localization.Get("GuildSetGradeMessage").Split('{')[0], Session.Label(Message));
		// The first Ok closes the grade-change message before the kick.
		Session.Do(Ok, "click " + Row(Members, "LB_UserName", "Rival"), "click " + Grade + "BtChangeGrade03 OnClickBanGuild", "wait 0.5", Ok, "wait 1", Ok);
		Assert.Equal("Guest:0", Grades());
		// The kicked member is gone from the shown list as well as from the server.
		Assert.Equal(new[] { "Hero" }, Shown(Members, "LB_UserName"));

		// Tab4 opens the make-guild popup, which also edits the notice.
		Session.Do("click GuildUI/GuildAnchor_Center/GuildTabSet/Tab4", "type PopupUI_MakeGuild/Anchor_Center/Panel/IN_GuildNotice Hello guild", "click PopupUI_MakeGuild OnClickConfirm", "wait 1");
		Assert.Equal("Hello guild", (string)Session.Server.State["guild"]["guildmessage"]);
		Session.Do("click PopupUI_MakeGuild OnClose", "click GuildUI/GuildAnchor_Center/GuildTabSet/Tab1", "wait 1",
			"click GuildUI/GuildAnchor_Center/PN_GuildRank/GuildLandTabSet/BtLandSelect3", "wait 1");
		Assert.Equal(new[] { "Open Gate" }, Shown("GuildUI/GuildAnchor_Center/PN_GuildRank/PN_GuildRankList/GuildRankGrid", "LB_GuildName"));
		// The land-3 tab is marked as the chosen one.
		Assert.Contains("Selected", Session.Do("dump GuildUI/GuildAnchor_Center/PN_GuildRank/GuildLandTabSet/BtLandSelect3"));

		Session.Do("click MainLobbyController ForceReturnLobby", "wait 1", "click UIStickerManager OnClickGuildGift", "click PopupMessageBox_WithImage OnClick_Confirm", "wait 1");
		Assert.Equal(101000, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal(100, (int)Session.Server.State["guild"]["guildheart"]);
		// The client's account agrees with the server, as text.
		Assert.Equal("101000", Singleton<AccountInfo>.instance.Account.Gold);
		Session.Do("click PopupMessageBox_TakeItem OnClose", "click UIStickerManager OnClickGuildGift", "click PopupMessageBox_WithImage OnClick_Confirm", "wait 1");
		// A second gift inside the cooldown is refused, and gold stays at 101000.
		Assert.Equal(Localization.Get("ErrorGuildPresentCool"), Session.Label(Message));
		Assert.Equal(101000, (int)Session.Server.State["account"]["gold"]);
	}

	[Fact]
	public void MemberLeavesFindsCreatesAndJoinsGuilds()
	{
		// Only a member seen this week can take the master's place.
		ToGuild(s => s["guild"]["members"][1]["lastjoin"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		Session.Do("click " + Info + "BT_GuildOut OnClickGuildOut", "wait 0.5");
		// The master cannot leave before handing over the master's grade.
		Assert.Equal(Localization.Get("ErrorGuildMasterOut"), Session.Label(Message));
		Session.Do(Ok, "click " + Row(Members, "LB_UserName", "Rival"), "click " + Grade + "BtChangeGrade01 OnChangeGrade_Master", "wait 0.5", Ok, "wait 1", Ok);
		Assert.Equal("Guest:2,Rival:0", Grades());
		Session.Do("click " + Info + "BT_GuildOut OnClickGuildOut", "wait 0.5", Ok, "wait 2");
		// Leaving clears the account's guild_seq to an empty string.
		Assert.Equal("", (string)Session.Server.State["account"]["guild_seq"]);

		const string Found = "GuildUI/GuildAnchor_Center/PN_GuildFind/PN_GuildFindList/GuildFindGrid/";
		// A lower-case part of the name is enough to find "Open Gate".
		Session.Do("click GuildUI OnClickOpenFindGuild", "type GuildUI/GuildAnchor_Center/PN_GuildFind/Input_FindGuildName gate", "click GuildUI OnClickFindGuild", "wait 1");
		Assert.Equal(new[] { "Open Gate" }, Shown(Found, "LB_GuildName"));

		Session.Do("click GuildUI OnClickOpenMakeGuild", "type PopupUI_MakeGuild/Anchor_Center/Panel/IN_GuildName Open Gate", "click PopupUI_MakeGuild OnClickConfirm", "wait 1");
		// A new guild may not reuse an existing guild's name.
		Assert.Equal(Localization.Get("ErrorGuildSameName"), Session.Label(Message));
		Session.Do(Ok, "type PopupUI_MakeGuild/Anchor_Center/Panel/IN_GuildName Heroes", "click PopupUI_MakeGuild OnClickConfirm", "wait 2");
		Assert.Equal("Heroes", Session.Label(Info + "GuildInfo/GuildInfoBase/LB_GuildName"));
		Assert.Equal(50000, (int)Session.Server.State["account"]["gold"]);
		Assert.Equal("Hero:0", Grades());

		Session.Do("click " + Info + "BT_GuildOut OnClickGuildOut", "wait 0.5", Ok, "wait 2");
		const string Rec = "GuildUI/GuildAnchor_Center/PN_RecGuildList/PN_RecGuildList/RecGuildGrid/";
		// The visit button is a child of the matched row.
		Session.Do("click " + Row(Rec, "LB_GuildName", "Open Gate") + "/BT_VisitGuild OnClickVisitButton", "wait 1");
		Assert.Equal("Open Gate", Session.Label(Info + "GuildInfo/GuildInfoBase/LB_GuildName"));
		Session.Do("click " + Info + "GuildInfo/BT_SendJoinGuild OnClickSendJoin", "wait 1", Ok, "wait 2");
		// The account now belongs to the joined guild.
		Assert.Equal("500002", (string)Session.Server.State["account"]["guild_seq"]);
		// Two members out of a limit of 20.
		Assert.Equal(string.Format(Localization.Get("GuildInfoCount"), 2, 20), Session.Label(Info + "GuildInfo/GuildInfoBase/LB_GuildUserCount"));
	}

	[Fact]
	public void StoryQuestRewardGoesToTheMailboxAndTheLevelRewardIsTaken()
	{
		const string Quests = "UICamera/QuestUI/Anchor_Center/PN_Center/RootQuestItemList/PN_QuestItemDragList/ItemPrefab(Clone)";
		// The quest at its third step, done: the steps before it are taken, the third is to take.
		Session.ToLobby(s => { var q = s["story_quests"][0]; q["level"] = 3; q["qualification"] = 3; q["complate"] = 1; });
		// The mail count is taken before, since the story reward arrives as one new mail.
		int mail = ((Newtonsoft.Json.Linq.JArray)Session.Server.State["mail"]).Count;
		Session.Do("click MainLobbyController OnClickStoryQuest", "wait 2");
		// #2 is the third shown quest row, the quest's third step.
		Assert.Contains("LB_QuestDes \"Clear three story stages(3/3)\"", Session.Do("dump " + Quests + "#2"));
		Session.Do("click " + Quests + "#2/BT_MessageTake OnClickTake", "wait 1");
		Assert.Equal(Localization.Get("QuestNotice01"), Session.Label(Message));
		Assert.Equal(1, (int)Session.Server.State["story_quests"][0]["reward"]);
		Assert.Equal(mail + 1, ((Newtonsoft.Json.Linq.JArray)Session.Server.State["mail"]).Count);
		Assert.Contains("SP_Complete", Session.Do("dump " + Quests + "#2"));

		// The level rewards give what their ResNewbieReward rows name: 1000 gold, then 10 crystals; one the account took elsewhere is refused.
		const string Take = "click PopupUI_TimeLevelReward/Anchor_Center/PnCenter/BT_Confirm OnClickTakeReward";
		// The first level reward gives 1000 gold.
		Session.Do(Ok, "click MainLobbyController ForceReturnLobby", "wait 1", "click MainLobbyController OnClickRewardInfo", "wait 1", Take, "wait 1");
		Assert.Equal(101000, (int)Session.Server.State["account"]["gold"]);
		Session.Do("click PopupMessageBox_TakeItem OnClose", Take, "wait 1");
		Assert.Equal("x10", Session.Label("PopupMessageBox_TakeItem/Anchor_Center/Panel/LB_ItemCount"));
		Assert.Equal(510, (int)Session.Server.State["account"]["crystal"]);
		// The server alone is told reward 3 is taken. The screen still offers it, so the next take
		// is refused.
		Session.Server.Handle(new Dictionary<string, string> { ["packet_type"] = "166", ["complete"] = "3" });
		Session.Do("click PopupMessageBox_TakeItem OnClose", Take, "wait 1");
		Assert.Equal(Localization.Get("FailedNewbieReward1"), Session.Label(Message));
		Session.Do(Ok, "click PopupUI_TimeLevelReward OnClickClose");

		// The achievements open on the daily tab; each tab lists its kind (EQuestType Normal, Day, Week, QEvent): the seed's achievement, its daily login.
		const string Achieve = "PopupUI_Achieve/Anchor_Center/PnRoot/";
		Session.Do("click MainLobbyController OnClickAchieveBox", "wait 1");
		// Each of the four tabs is clicked in turn, and its shown titles are joined; a tab with no
		// rows gives "".
		string[] lists = Enumerable.Range(0, 4).Select(i => { Session.Do("click " + Achieve + "AchieveTabs/Tab" + i); return string.Join(",", Shown(Achieve + "PN_AchieveList/AchieveGrid", "LB_Title")); }).ToArray();
		Assert.Equal(new[] { Localization.Get("QuestNormal"), Localization.Get("QuestDay"), "", "" }, lists);
		// Back to tab 0 before its count is read.
		Session.Do("click " + Achieve + "AchieveTabs/Tab0");
		Assert.Equal("1/1", Session.Label(Achieve + "PN_AchieveList/AchieveGrid/AchieveItem_0/AchieveGuage/LB_Count"));

		// A restart shows the three rewards taken, the fourth to take.
		Application.LoadLevel(0);
		// The waits and closes clear the popups a fresh start shows before the reward info can be
		// opened.
		Session.Do("wait 8", "click PopupUI_MonthEvent OnClose", "click PopupUI_Notice OnClose", "click MainLobbyController OnClickRewardInfo", "wait 1");
		// Items are 0-based: TimeRewardItem2 is the third reward and TimeRewardItem3 the fourth.
		Assert.Contains("SpComplete", Session.Do("dump PopupUI_TimeLevelReward/Anchor_Center/PnCenter/MainBody/Grid/TimeRewardItem2"));
		Assert.Contains("SpRewardTarget", Session.Do("dump PopupUI_TimeLevelReward/Anchor_Center/PnCenter/MainBody/Grid/TimeRewardItem3"));
	}

	[Fact]
	public void HallOfFameListsTheChampionsLeagueRankingAndFindsAName()
	{
		const string Set = "HallOfFrameUI/GuildAnchor_Center/PN_RankSet/";
		// A fresh account (the seed's arena points: earlier tests may have changed them); the screen is closed before the checks, for its
		// closing takes back the visit callbacks it gave the list items (the guild list's visit button calls them while set).
		// The guild war's points kept (its enemy: Open Gate).
		Session.ToLobby(s => s["records"]["guild_vs"] = new Newtonsoft.Json.Linq.JObject { ["ally_point"] = 300, ["enemy_point"] = 200 });
		Session.Do("click MainLobbyController OnClickHallOfFrame", "wait 2");
		string[] names = Shown(Set + "PN_UserRankList", "LB_NickName"), points = Shown(Set + "PN_UserRankList", "LB_Point"), userGuilds = Shown(Set + "PN_UserRankList", "LB_GuildName");
		// The guild tab lists the guilds; another league rank (the dominion war's, by land) and another land are chosen from their pop-up lists:
		// the land's guilds (the seed's Open Gate holds land 3, Closed Door land 4).
		Session.Do("click HallOfFrameUI/GuildAnchor_Center/RankTabSet/Tab1", "wait 1");
		string[] guilds = Shown(Set + "PN_GuildRankList", "LB_GuildName");
		string Land(int n) => string.Format(Localization.Get("DominionModeOrder"), n);
		Session.Do("type " + Set + "PopupList_SelectLeagueRank DominionModePreRank", "wait 1", "type " + Set + "PopupList_LandSelect " + Land(3), "wait 1");
		string title = Session.Label(Set + "SP_ListTitle/GuildRankTitleGroup/LB_TowerPoint"), land = Session.Label(Set + "PopupList_LandSelect/Label");
		// The request sent to the server carries the chosen land, 3.
		int asked = ((WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch))).LandIndex;
		string[] landGuilds = Shown(Set + "PN_GuildRankList", "LB_GuildName");
		Session.Do("type " + Set + "PopupList_LandSelect " + Land(4), "wait 1");
		string[] land4Guilds = Shown(Set + "PN_GuildRankList", "LB_GuildName");
		// The guild war's ranking: the account's guild and its enemy, with their points.
		Session.Do("type " + Set + "PopupList_SelectLeagueRank GuildVSPreRank", "wait 1");
		// Single throws unless the guild war list shows exactly one row.
		string[] vs = new[] { "LB_GuildName1", "LB_TowerPoint1", "LB_GuildName2", "LB_TowerPoint2" }.Select(l => Shown(Set + "PN_GuildVSRankList", l).Single()).ToArray();
		Session.Do("click HallOfFrameUI/GuildAnchor_Center/RankTabSet/Tab0", "wait 1");
		// A name searched (the screen takes a search half a second of the machine's time after its last list): that player's row, at its rank.
		System.Threading.Thread.Sleep(600);
		Session.Do("type " + Set + "SearchGroup/Input_FindGuildName stran", "click HallOfFrameUI OnClickSearch", "wait 1");
		string[] found = Shown(Set + "PN_UserRankList", "LB_NickName"), foundRank = Shown(Set + "PN_UserRankList", "LB_Rank");
		Session.Do("click MainLobbyController ForceReturnLobby", "wait 1");
		Assert.Equal(new[] { "Rival", "Stranger", "Hero", "Buddy", "Pupil" }, names);
		Assert.Equal(new[] { "1200", "1100", "1000", "900", "700" }, points);
		Assert.Equal(new[] { "Stand-ins", "Open Gate", "Stand-ins", "", "" }, userGuilds);
		Assert.Equal(new[] { "Open Gate", "Closed Door", "Stand-ins" }, guilds);
		Assert.Equal((Localization.Get("PreDominionModeScore"), Land(3), 3), (title, land, asked));
		Assert.Equal(new[] { "Open Gate" }, landGuilds);
		Assert.Equal(new[] { "Closed Door" }, land4Guilds);
		Assert.Equal(new[] { "Stand-ins", "300", "Open Gate", "200" }, vs);
		Assert.Equal(new[] { "Stranger" }, found);
		// The found player's rank is its place in the full list, second.
		Assert.Equal(new[] { "2" }, foundRank);
		Assert.Null(UIGuildInfoItem.NotifyVisit);
	}
}
