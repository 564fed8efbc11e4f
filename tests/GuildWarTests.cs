using UnityEngine;
using Xunit;

public class GuildWarTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";

	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		Session.Do("click LobbyUI OnClickModeTowerUI", "wait 2", "click UICamera/ModeHeroUI OnClickTowerDefStart", "wait 1",
			"click PopupMessageBox_MonsterInfo OnClickStart", "wait 1", "click PopupUI_TowerDefSelectParty OnClick_Confirm");
		var log = new System.Text.StringBuilder();
		for (int i = 0; i < 30; i++)
		{
			Session.Do("wait 5");
			log.AppendLine(i + " " + Application.loadedLevelName + " " + Session.Label(Result + "PnBattleResulUnit(Clone)/LeftTitle/Label_PartyTitle") + " " + Session.Server.State["records"]["boss_defence"]);
		}
		log.AppendLine(Session.Do("dump " + Result));
		Session.Do("click " + Result + "PnBattleResultDominion(Clone)/Parent/BT_Exit OnClickOK", "wait 8");
		log.AppendLine(Application.loadedLevelName + Session.Server.State["records"]);
		System.IO.File.WriteAllText("/tmp/modes5/out.txt", log.ToString());
	}
}
