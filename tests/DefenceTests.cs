using System.IO;
using System.Linq;
using Xunit;

public class DefenceTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby(s => { s["account"]["level"] = 25; s["heroes"][4]["level"] = 30; });
		var w = new StringWriter();
		foreach (string c in File.ReadAllLines("/tmp/modes3-cmds.txt"))
		{
			if (c.StartsWith("#")) continue;
			w.WriteLine("> " + c);
			w.WriteLine(Session.Do(c));
		}
		w.WriteLine("ts " + UnityEngine.Time.timeScale + " level " + UnityEngine.Application.loadedLevelName + " stack " + string.Join(",", ScreenChanger.StackFunc.Select(x => x.state)));
		w.WriteLine(Session.Server.State["records"]?.ToString());
		File.WriteAllText("/tmp/modes3-scratch.txt", w.ToString());
	}
}
