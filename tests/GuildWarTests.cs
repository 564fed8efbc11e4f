using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GuildWarTests
{
	const string Result = "UIMsgCamera/BattleMsgNormalAnchor/ResultParent/";

	static void SeedArena(JObject s)
	{
		JArray heroes = (JArray)s["heroes"];
		for (int i = 0; i < 7; i++)
		{
			if (i >= heroes.Count) { var h = (JObject)heroes[i - 5].DeepClone(); h["hero_seq"] = (i + 1).ToString(); heroes.Add(h); }
			((JArray)s["deck"]).Add(new JObject { ["hero_seq"] = (string)heroes[i]["hero_seq"], ["party"] = 4, ["slot"] = i });
		}
	}

	[Fact]
	public void Scratch()
	{
		Session.ToLobby(SeedArena);
		var log = new System.Text.StringBuilder();
		Session.Do("click MainLobbyController OnClick_GuildVS", "wait 2");
		log.AppendLine(Session.Do("dump UICamera/GuildVSUI"));
		Session.Do("click UICamera/GuildVSUI OnClickTheirsTeamAttack1", "wait 2");
		log.AppendLine(Session.Do("dump UICamera/ModeGuildVSArenaUI"));
		Session.Do("click UICamera/ModeGuildVSArenaUI OnClick_ModeArenaStart", "wait 1");
		log.AppendLine(Session.Do("dump"));
		System.IO.File.WriteAllText("/tmp/modes5/out.txt", log.ToString());
	}
}
