using System.IO;
using Xunit;

public class SocialTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		UnityEngine.Time.timeScale = 1; // SCRATCH
		var o = new System.Text.StringBuilder();
		const string find = "UICamera/FriendMngUI/FriendUI_AnchorCenter/PN_FindGameFriend";
		foreach (var l in new[] {"click LobbyUI OnClickFriendMng", "wait 2", "click UICamera/FriendMngUI/FriendUI_AnchorCenter/PN_FriendMngMain/FriendTabs/Tab1", "wait 2", "dump " + find,
			"click " + find + "/PN_WaitAcceptFrList/WaitAcceptFrGrid/ItemPrefab(Clone) OnClickAcceptFriend", "wait 1",
			"click " + find + "/PN_RecomendFrList/RecomendFrGrid/ItemPrefab(Clone) OnClickFriendRec", "click PopupMessageBox OnClick_Confirm", "wait 1", "dump " + find,
			"type " + find + "/FindFriend/InputFindFriend Strang", "click " + find + " OnClickFindFriend", "wait 1", "dump " + find,
			})
			o.AppendLine(l + " -> " + Session.Do(l));
		o.AppendLine(Session.Server.State["friends"].ToString() + Session.Server.State["sent_requests"] + Session.Server.State["friend_requests"]);
		File.WriteAllText("/tmp/social.txt", o.ToString());
	}
}
