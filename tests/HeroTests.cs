using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HeroTests
{
	const string Table = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable/";
	const string Slot = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation/Formation/Panel/Formation_";

	static string Names()
	{
		string s = "";
		for (int i = 1; i <= 4; i++) s += Session.Label(Slot + i + "/LB_HeroName") + ",";
		return s;
	}

	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		Time.timeScale = 1; Session.Do("click PopupMessageBox_LogException CloseWindow");
		string s = Session.Do("click MainLobbyController ButtonClick_Hero", "wait 2") + "\n";
		s += Session.Do("click DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation/BtArenaHeroMng OnClickArenaDeckMng", "wait 2") + "\n";
		s += Session.Do("dump ArenaSquadMngUI") + "\n";
		s += Session.Do("click ArenaSquadMngUI/ModeHero_Anchor_Center/ModeHeroRootPanel/RootDeckMng/Panel_HeroTable/HeroTable/HeroItemButton(Clone)#1 OnClick_HeroItem", "wait 1", "dump PopupUI_HeroViewWithItem") + "\n";
		s += Session.Do("click PopupUI_HeroViewWithItem OnButton01", "wait 1", "click ArenaSquadMngUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel/ArenaParty02", "wait 2", "dump ArenaSquadMngUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel/ArenaParty02") + "\n";
		s += Session.Server.State["deck"].ToString(Newtonsoft.Json.Formatting.None) + "\n";
		File.WriteAllText("/tmp/hero1/dump1.txt", s + "\n" + Session.Do("dump"));
	}
}
