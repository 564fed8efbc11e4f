using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class BattleTests
{
	[Fact]
	public void Scratch()
	{
		Session.Boot();
		JObject acc = (JObject)Session.Server.State["account"];
		acc["tutorial_step"] = "0";
		acc["level"] = 1;
		foreach (var h in Session.Server.State["heroes"].Where(h => (string)h["hero_seq"] != "2" && (string)h["hero_seq"] != "4").ToList()) h.Remove();
		foreach (var d in Session.Server.State["deck"].Where(h => (string)h["hero_seq"] != "2" && (string)h["hero_seq"] != "4").ToList()) d.Remove();
		var w = new StringWriter();
		foreach (string c in File.ReadAllLines("/tmp/battle-cmds.txt"))
		{
			w.WriteLine("> " + c);
			w.WriteLine(Session.Do(c));
		}
		w.WriteLine("ts " + UnityEngine.Time.timeScale + " level " + UnityEngine.Application.loadedLevelName + " stack " + string.Join(",", ScreenChanger.StackFunc.Select(x => x.state)));
		w.WriteLine(Session.Server.State["account"].ToString());
		File.WriteAllText("/tmp/battle-scratch.txt", w.ToString());
	}
}
