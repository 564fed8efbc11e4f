using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HeroTests
{
	const string Table = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/";

	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		Time.timeScale = 1; Session.Do("click PopupMessageBox_LogException CloseWindow");
		string s = Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2") + "\n";
		s += Session.Do("click " + Table + "HeroItemButton(Clone)#4 OnClick_HeroItem", "wait 1") + "\n";
		s += Session.Do("click HeroWindow/Anchor_Center/Panel/Bottom/Button_ChangeFormation", "wait 1") + "\n";
		s += Session.Do("click DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation/Formation/Panel/Formation_4 OnClick_Formation4", "wait 2") + "\n";
		s += Session.Server.State["deck"].ToString() + "\n";
		File.WriteAllText("/tmp/hero1/dump1.txt", s + "\n" + Session.Do("dump"));
	}
}
