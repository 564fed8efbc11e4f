/*
 * Keeps one TCP connection to a chat relay and exchanges one JSON object per line. Update
 * reconnects every ReconnectDelay seconds while m_userseq and ServerIP are set and no client
 * exists. Connect starts a background thread that reads lines into the locked Received queue, and
 * Update drains that queue on the main thread, so PopupUI_Chat is only called from Update. bClosed
 * is the shared signal: the reader thread or a failed write sets it, and the next Update tears the
 * client down through Disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine;

// 채팅 서버(릴레이) 연결: 한 줄에 JSON 하나씩 보내고 받는다. 받는 쪽은 별도 스레드가 읽어 큐에 넣고, Update 가 채팅창으로 넘긴다.
public class GameClient : Singleton<GameClient>
{
	public static string ServerIP = WebProtocol.GetSetting("chat_ip");
	/// <summary>
	/// A missing or non-numeric setting leaves the port at 0.
	/// </summary>
	static int ServerPort = int.TryParse(WebProtocol.GetSetting("chat_port"), out int port) ? port : 0;

	// 채팅 언어(Utility.Game.ELanguage)별 비트, LangOptionFlag 에 켜진 언어만 보여준다.
	public static int[] langFlags = new int[] { 1 << 0, 1 << 1, 1 << 2, 1 << 3, 1 << 4 };
	/// <summary>
	/// (1 &lt;&lt; 5) − 1 = 31, which turns on all five bits in langFlags.
	/// </summary>
	public static int LangOptionFlag = (1 << 5) - 1;

	const float ReconnectDelay = 5.0f;

	public string m_userseq = string.Empty;
	public int NowEnterChannel;

	TcpClient Client;
	StreamWriter Writer;
	Thread Reader;
	Queue<string> Received = new Queue<string>();
	/// <summary>
	/// Starts true so IsConnect reports false before the first connect; volatile because the reader
	/// thread writes it.
	/// </summary>
	volatile bool bClosed = true;
	/// <summary>
	/// Time of the next allowed attempt; it starts at 0, so the first attempt can run at once.
	/// </summary>
	float fNextConnectTime;

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool IsConnect()
	{
		return Client != null && !bClosed;
	}

	void Connect()
	{
		// Set before trying, so a failure waits the full delay: a failed attempt at t = 10 allows
		// the next one at t = 15.
		fNextConnectTime = Time.time + ReconnectDelay;
		try
		{
			Client = new TcpClient();
			// 주소는 "ip" 또는 "ip:port" (포트가 없으면 설정의 chat_port).
			string[] address = ServerIP.Split(':');
			// For "host:7000" the port is 7000; a non-numeric port throws and ends in the catch
			// below.
			Client.Connect(address[0], address.Length > 1 ? int.Parse(address[1]) : ServerPort);
			NetworkStream stream = Client.GetStream();
			// UTF8Encoding(false) writes no byte-order mark, so the first line starts with the
			// JSON itself; AutoFlush sends each line at once.
			Writer = new StreamWriter(stream, new UTF8Encoding(false));
			Writer.AutoFlush = true;
			bClosed = false;

			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			Reader = new Thread(() => ReadLines(reader));
			// As a background thread it does not keep the process alive.
			Reader.IsBackground = true;
			Reader.Start();

			// The login line carries only the sender fields that Send adds.
			Send("login", null);
		}
		catch (Exception e)
		{
			Debug.LogWarning("chat connect failed: " + e.Message);
			// Clears the half-built client so Update retries after the delay.
			Disconnect();
		}
	}

	void ReadLines(StreamReader reader)
	{
		try
		{
			string line;
			// ReadLine returns null when the stream ends; an exception, such as one caused by
			// Close on the main thread, ends the loop the same way.
			while ((line = reader.ReadLine()) != null)
			{
				// Locked because Update dequeues on the main thread.
				lock (Received)
					Received.Enqueue(line);
			}
		}
		catch (Exception)
		{
		}
		// The main thread picks up this flag in its next Update.
		bClosed = true;
	}

	public void Disconnect()
	{
		bClosed = true;
		// NowEnterChannel is set again only by a successful channel reply.
		NowEnterChannel = 0;
		if (Client != null)
		{
			Client.Close();
			Client = null;
		}
		Writer = null;
	}

	public static void ForceDelete()
	{
		if (s_Instance == null)
			return;

		// Closes the connection before the object is destroyed.
		s_Instance.Disconnect();
		Destroy(s_Instance.gameObject);
		s_Instance = null;
	}

	public override void OnDestroy()
	{
		Disconnect();
		base.OnDestroy();
	}

	void Update()
	{
		// Turns a closed flag from either thread into a full teardown, so the reconnect check
		// below can run in the same frame once the delay has passed.
		if (Client != null && bClosed)
			Disconnect();

		if (Client == null && !string.IsNullOrEmpty(m_userseq) && !string.IsNullOrEmpty(ServerIP) && Time.time >= fNextConnectTime)
			Connect();

		// Each line is dequeued under the lock but dispatched outside it, so the reader thread is
		// not held up while the chat UI runs.
		while (true)
		{
			string line;
			lock (Received)
			{
				if (Received.Count == 0)
					break;
				line = Received.Dequeue();
			}
			Dispatch(line);
		}
	}

	// 받은 한 줄을 채팅창의 해당 Ack 로 넘긴다.
	void Dispatch(string line)
	{
		JSONNode node = JSON.Parse(line);
		// Lines that fail to parse are dropped.
		if (node == null)
			return;

		PopupUI_Chat chat = Singleton_PrefabUI<PopupUI_Chat>.instance;
		// Out-of-range language values are clamped: lang 9 becomes 4 and −1 becomes 0.
		int lang = Mathf.Clamp(node["lang"].AsInt, 0, langFlags.Length - 1);
		switch (node["type"].Value)
		{
		case "chat":
			chat.AckChatDelegate(node["name"].Value, node["grade"].AsInt, node["text"].Value, lang);
			break;
		case "guild_chat":
			chat.AckGuildChatDelegate(node["name"].Value, node["grade"].AsInt, node["text"].Value, lang);
			break;
		case "megaphone":
			chat.AckMegaPhoneDelegate(node["name"].Value, node["grade"].AsInt, node["text"].Value, lang);
			break;
		case "whisper":
			chat.AckWhisperChat(node["name"].Value, node["grade"].AsInt, node["target"].Value, node["target_grade"].AsInt, node["text"].Value, lang);
			break;
		case "system":
			chat.AckSystemNotifyMessageDelegate(node["sender"].Value, node["uid"].Value, node["event"].AsInt, node["item"].Value);
			break;
		case "channel":
			// The channel is recorded only on success, but the UI hears every result.
			if (node["result"].AsInt == (int)NetLoginErrorCode.OK)
				NowEnterChannel = node["channel"].AsInt;
			chat.AckChannelMoveDelegate(node["result"].AsInt, node["channel"].AsInt);
			break;
		case "notify":
			chat.AckGMNotifyDelegate(node["text"].Value);
			break;
		}
	}

	// 모든 줄에 보내는 이의 정보가 붙는다: 릴레이는 이것으로 이름, 길드, 채널을 안다.
	void Send(string type, JObject data)
	{
		// Sends are dropped without notice while no connection exists.
		if (Writer == null)
			return;

		Account account = Singleton<AccountInfo>.instance.Account;
		// The sender fields below overwrite any keys with the same name in data.
		JObject line = data ?? new JObject();
		line["type"] = type;
		line["user_seq"] = m_userseq;
		line["name"] = account.NickName;
		line["grade"] = (int)account.ArenaRankGrade;
		// Accounts without a guild send an empty guild ID.
		line["guild_seq"] = account.HasGuild() ? account.Guild_ID : string.Empty;
		line["lang"] = (int)Utility.Game.LanguageConfig;
		try
		{
			Writer.WriteLine(line.ToString(Formatting.None));
		}
		catch (Exception)
		{
			// A failed write marks the connection closed; Update then disconnects and reconnects
			// later.
			bClosed = true;
		}
	}

	public void SendChat(string text)
	{
		Send("chat", new JObject { ["text"] = text });
	}

	public void SendGuildChat(string text)
	{
		Send("guild_chat", new JObject { ["text"] = text });
	}

	public void SendWhisperChat(string targetNick, string text)
	{
		Send("whisper", new JObject { ["target"] = targetNick, ["text"] = text });
	}

	public void SendMegaPhone(string text)
	{
		Send("megaphone", new JObject { ["text"] = text });
	}

	public void SendSystemNotify(string uid, string name, string itemResID, int eventLoc)
	{
		// The sender name goes under "sender", because Send fills "name" with the account
		// nickname.
		Send("system", new JObject { ["uid"] = uid, ["sender"] = name, ["item"] = itemResID, ["event"] = eventLoc });
	}

	public void SendChannelMove(int channel)
	{
		Send("channel_move", new JObject { ["channel"] = channel });
	}
}
