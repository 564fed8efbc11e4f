using System.IO;
using UnityEngine;
using Xunit;

public class GuildTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby();
		var sb = new System.Text.StringBuilder();
		sb.AppendLine("timescale " + Time.timeScale);
		Time.timeScale = 1;
		sb.AppendLine(Session.Do("click MainLobbyController OnClickGuildUI", "wait 2"));
		sb.AppendLine(Session.Do("dump UICamera/GuildUI"));
		sb.AppendLine(Session.Do("dump UICamera/PopupUI_GuildInfo"));
		sb.AppendLine(Session.Do("dump"));
		File.WriteAllText("/tmp/guild/d1.txt", sb.ToString());
	}
}
