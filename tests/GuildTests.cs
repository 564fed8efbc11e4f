using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuildTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		var sb = new System.Text.StringBuilder();
		Time.timeScale = 1;
		const string G = "PopupUI_GuildInfo/Anchor_Center/PN_GuildInfo";
		const string V = "PopupUI_GuildInfo/Anchor_Center/Popup_VisitUser/GuildButtonSet/";
		const string OK = "click PopupMessageBox/Anchor_Center/Panel/Button_Confirm";
		void D(params string[] c) { foreach (var x in c) sb.AppendLine("> " + x + " : " + Session.Do(x)); }
		void Rival() { Object.FindObjectsOfType<UIGuildUserInfo>().First(u => u.gUserInfo.fInfo.NickName == "Rival").SendMessage("OnClick"); Session.Do("wait 0.1"); }
		D("click MainLobbyController OnClickGuildUI", "wait 2", "click " + G + "/GuildInfo/GuildSendHeart/BT_SendHeart2 OnClickSendHeart2", "wait 1", "dump " + G + "/GuildInfo/GuildHeart");
		sb.AppendLine("heart " + Session.Server.State["account"]["heart"] + " guild " + Session.Server.State["guild"]["guildheart"]);
		Rival();
		D("dump PopupUI_GuildInfo/Anchor_Center/Popup_VisitUser", "click " + V + "BtChangeGrade02", "wait 0.5", "dump PopupMessageBox", OK, "wait 1", "dump PopupMessageBox", OK);
		sb.AppendLine(Session.Server.State["guild"]["members"].ToString(Newtonsoft.Json.Formatting.None));
		Rival();
		D("click " + V + "BtChangeGrade03 OnClickBanGuild", "wait 0.5", "dump PopupMessageBox/Anchor_Center/Panel/Foreground", OK, "wait 1", "dump PopupMessageBox/Anchor_Center/Panel/Foreground", OK);
		sb.AppendLine(string.Join(",", Session.Server.State["guild"]["members"].Select(m => (string)m["nickname"] + ":" + m["membergrade"])));
		D("dump " + G + "/PN_GuildUserList");
		var tabs = GameObject.Find("GuildUI/GuildAnchor_Center/GuildTabSet").GetComponent<UIButton_Tab>();
		tabs.ForceClickTab(4);
		D("wait 0.5", "dump PopupUI_MakeGuild", "type PopupUI_MakeGuild/Anchor_Center/Panel/IN_GuildNotice Hello guild", "click PopupUI_MakeGuild OnClickConfirm", "wait 1", "dump PopupUI_MakeGuild");
		sb.AppendLine("notice " + Session.Server.State["guild"]["guildmessage"]);
		tabs.ForceClickTab(0);
		D("wait 1", "dump " + G + "/GuildInfo/GuildNotice", "click " + G + "/BT_GuildOut", "wait 0.5", "dump PopupMessageBox/Anchor_Center/Panel/Foreground", OK, "wait 2", "dump GuildUI");
		sb.AppendLine("guild_seq " + Session.Server.State["account"]["guild_seq"]);
		File.WriteAllText("/tmp/guild/d1.txt", sb.ToString());
	}
}
