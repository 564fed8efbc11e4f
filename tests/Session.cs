// The game run as its users run it: the server stand-in on a free port, the player in-process on its fixed time step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Session
{
	public static GameServer.Server Server;

	// A fresh server and the title screen (scene 0), as a new start of the program: no object or static of the game left by the test before.
	public static void Boot()
	{
		// The old server is stopped before a new one takes fresh ports.
		Server?.Stop();
		// Every root object is destroyed, so nothing from the test before survives.
		foreach (GameObject go in Host.Roots())
			UnityEngine.Object.DestroyImmediate(go);
		FirstStatics();
		int port = FreePort();
		Server = new GameServer.Server(port, FreePort()).Start();
		WebProtocol.url = "http://127.0.0.1:" + port + "/";
		WebProtocol.url2 = string.Empty;
		Player.Program.Boot();
	}

	// The statics of the game and of NGUI as the process first had them (a battle mode, a lock, a list of the session before would
	// change what the next one does: the lobby skips the story quests after a Droiyan attack).
	static readonly List<KeyValuePair<FieldInfo, object>> s_Statics = new List<KeyValuePair<FieldInfo, object>>();

	static void FirstStatics()
	{
		// The first call records the statics. Later calls restore copies, so a test that mutates a
		// restored list leaves the record unchanged.
		if (s_Statics.Count > 0)
		{
			foreach (var s in s_Statics)
				s.Key.SetValue(null, Copy(s.Value));
			return;
		}
		// Types with open generic parameters are skipped, because their static fields cannot be
		// read. Constants and readonly fields are left as they are.
		foreach (Type t in typeof(SceneController).Assembly.GetTypes().Concat(typeof(UIButton).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly)
					s_Statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
	}

	/// <summary>
	/// Generic collections are rebuilt through their copy constructor and arrays are
	/// shallow-cloned. Any other value is kept as the same reference.
	/// </summary>
	static object Copy(object v) => v?.GetType().Namespace == "System.Collections.Generic" ? Activator.CreateInstance(v.GetType(), v) : v is Array a ? a.Clone() : v;

	static int FreePort()
	{
		// Port 0 lets the system choose a free port. The probe is stopped so the server can bind
		// to that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// Typed commands, as on the player's standard input; the last one's answer.
	public static string Do(params string[] lines)
	{
		string answer = null;
		foreach (string line in lines)
			answer = Player.Program.Execute(line);
		return answer;
	}

	// Title to lobby as a new guest, once; later calls find the lobby and close what is open on it.
	// With a seed, a fresh server whose account state the seed changes first, and a fresh sign-in.
	public static void ToLobby(System.Action<Newtonsoft.Json.Linq.JObject> seed = null)
	{
		// A seed forces a new boot even when the game is already in the lobby.
		if (seed != null || Application.loadedLevelName != "MainLobby")
		{
			Boot();
			seed?.Invoke(Server.State);
			Do("click Language01", "click PopupUI_LanguageSet CloseWindow", "wait 3",
				"type PopupMessageBox_NickName/Anchor_Center/Panel/Input Hero", "click PopupMessageBox_NickName OnClick_Confirm", "wait 3",
				"click PopupMessageBox_MentorRegister OnClick_Close", "wait 3", "click Button_Cancel", "wait 5");
		}
		Assert.Equal("MainLobby", Application.loadedLevelName);
	}

	// The party screen from the lobby, and a tap on that hero in its hero list: the hero window opens.
	public static void TapHero(string seq)
	{
		Do("click MainLobbyController ButtonClick_Hero", "wait 2");
		const string table = "DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable";
		// Only active clones are counted, which is the same order the "#i" index uses.
		var items = GameObject.Find(table).transform.Cast<Transform>().Where(t => t.gameObject.name == "HeroItemButton(Clone)" && t.gameObject.activeInHierarchy).ToList();
		int i = items.FindIndex(t => t.GetComponent<HeroItem>().GetHeroInfo()?.UID == seq);
		Assert.NotEqual(-1, i);
		Assert.Equal("ok", Do("click " + table + "/HeroItemButton(Clone)#" + i));
		Do("wait 1");
	}

	// The chat relay answers on the machine's time, not the game's: game time runs on, a little at a time, until it has.
	public static void WaitFor(System.Func<bool> done)
	{
		// This tries at most 100 rounds, about 2 s of wall time and 10 s of game time. It returns
		// without failing, and the caller's asserts decide.
		for (int i = 0; i < 100 && !done(); i++)
		{
			System.Threading.Thread.Sleep(20);
			Do("wait 0.1");
		}
	}

	public static string Label(string path)
	{
		GameObject go = GameObject.Find(path);
		// This returns null when no active object has that path.
		return go == null ? null : go.GetComponent<UILabel>().text;
	}
}
