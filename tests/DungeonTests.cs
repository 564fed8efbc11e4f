using System.IO;
using System.Linq;
using Xunit;

public class DungeonTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby(s => s["account"]["level"] = 30);
		var w = new StringWriter();
		foreach (string c in File.ReadAllLines("/tmp/modes2-cmds.txt"))
		{
			if (c.StartsWith("#")) continue;
			w.WriteLine("> " + c);
			if (c == "state") { var gc = UnityEngine.Object.FindObjectOfType<GameController>(); w.WriteLine(gc == null ? "no gc" : gc.GetType().Name + " " + gc.battleState + " area " + gc.CurrentArea + "/" + gc.MaxArea + " my " + string.Join(",", gc.MyUnits.Select(u => u.name + ":" + u.bIsDied)) + " en " + string.Join(",", gc.Enemies.Select(u => u.name + ":" + u.bIsDied + ":" + u.bIsSpawned)) + " cur " + gc.CurrentAreaUnits.Count); continue; }
			w.WriteLine(Session.Do(c));
		}
		w.WriteLine("ts " + UnityEngine.Time.timeScale + " level " + UnityEngine.Application.loadedLevelName + " stack " + string.Join(",", ScreenChanger.StackFunc.Select(x => x.state)));
		w.WriteLine(Session.Server.State["records"]?.ToString());
		File.WriteAllText("/tmp/modes2-scratch.txt", w.ToString());
	}
}
