using System.IO;
using System.Linq;
using Xunit;

public class BattleTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		UnityEngine.Time.timeScale = 1;
		var w = new StringWriter();
		foreach (string c in File.ReadAllLines("/tmp/battle-cmds.txt"))
		{
			w.WriteLine("> " + c);
			w.WriteLine(Session.Do(c));
		}
		w.WriteLine("ts " + UnityEngine.Time.timeScale + " level " + UnityEngine.Application.loadedLevelName + " stack " + string.Join(",", ScreenChanger.StackFunc.Select(x => x.state)));
		File.WriteAllText("/tmp/battle-scratch.txt", w.ToString());
	}
}
