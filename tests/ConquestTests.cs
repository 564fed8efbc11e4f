using System.IO;
using System.Linq;
using Xunit;

public class ConquestTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby(s => s["account"]["level"] = 60);
		var w = new StringWriter();
		foreach (string c in File.ReadAllLines("/tmp/modes4-cmds.txt"))
		{
			if (c.StartsWith("#")) continue;
			w.WriteLine("> " + c);
			w.WriteLine(Session.Do(c));
		}
		w.WriteLine("ts " + UnityEngine.Time.timeScale + " level " + UnityEngine.Application.loadedLevelName + " stack " + string.Join(",", ScreenChanger.StackFunc.Select(x => x.state)));
		w.WriteLine(Session.Server.State["records"]?.ToString());
		File.WriteAllText("/tmp/modes4-scratch.txt", w.ToString());
	}
}
