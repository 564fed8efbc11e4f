// Stands in for the game's chat server: a TCP relay of one-JSON-object-a-line messages between the clients (GameClient) in the same channel, guild or by nickname.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Chat
	{
		public const int ChannelCount = 10, ChannelCapacity = 100;

		class Client
		{
			public TcpClient Tcp;
			public StreamWriter Writer;
			public JObject Info = new JObject();
			public int Channel = 1;
		}

		readonly TcpListener listener;
		readonly List<Client> clients = new List<Client>();

		public Chat(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
			lock (clients)
			{
				foreach (var c in clients)
					c.Tcp.Close();
				clients.Clear();
			}
		}

		void Accept()
		{
			while (true)
			{
				TcpClient tcp;
				try { tcp = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				var c = new Client { Tcp = tcp, Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
				lock (clients)
					clients.Add(c);
				new Thread(() => Read(c)) { IsBackground = true }.Start();
			}
		}

		void Read(Client c)
		{
			try
			{
				var reader = new StreamReader(c.Tcp.GetStream(), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					JObject msg;
					try { msg = JObject.Parse(line); }
					catch (JsonException) { continue; }
					lock (clients)
						Relay(c, msg);
				}
			}
			catch (Exception) { }
			lock (clients)
				clients.Remove(c);
			c.Tcp.Close();
		}

		void Relay(Client from, JObject msg)
		{
			foreach (var key in new[] { "user_seq", "name", "grade", "guild_seq", "lang" })
				if (msg[key] != null)
					from.Info[key] = msg[key];
			string type = (string)msg["type"];
			var line = new JObject { ["type"] = type, ["name"] = from.Info["name"], ["grade"] = from.Info["grade"], ["text"] = msg["text"], ["lang"] = from.Info["lang"] };
			switch (type)
			{
			case "login":
				Send(from, new JObject { ["type"] = "channel", ["result"] = 0, ["channel"] = from.Channel });
				break;
			case "channel_move":
				int ch = (int?)msg["channel"] ?? 0;
				int result = ch < 1 || ch > ChannelCount ? 2 : clients.Count(x => x.Channel == ch) >= ChannelCapacity ? 1 : 0;
				if (result == 0)
					from.Channel = ch;
				Send(from, new JObject { ["type"] = "channel", ["result"] = result, ["channel"] = from.Channel });
				break;
			case "chat":
				SendAll(clients.Where(x => x.Channel == from.Channel), line);
				break;
			case "guild_chat":
				string guild = (string)from.Info["guild_seq"];
				if (!string.IsNullOrEmpty(guild))
					SendAll(clients.Where(x => (string)x.Info["guild_seq"] == guild), line);
				break;
			case "megaphone":
				SendAll(clients, line);
				break;
			case "whisper":
				var target = clients.FirstOrDefault(x => (string)x.Info["name"] == (string)msg["target"] && !string.IsNullOrEmpty((string)msg["target"]));
				line["target"] = msg["target"];
				line["target_grade"] = target?.Info["grade"] ?? 0;
				if (target == null)
					line["name"] = "";
				else if (target != from)
					Send(target, line);
				Send(from, line);
				break;
			case "system":
				SendAll(clients, new JObject { ["type"] = "system", ["sender"] = msg["sender"], ["uid"] = msg["uid"], ["item"] = msg["item"], ["event"] = msg["event"] });
				break;
			}
		}

		// A GM notice to every client.
		public void Notify(string text)
		{
			lock (clients)
				SendAll(clients, new JObject { ["type"] = "notify", ["text"] = text });
		}

		static void SendAll(IEnumerable<Client> to, JObject line)
		{
			foreach (var c in to.ToList())
				Send(c, line);
		}

		static void Send(Client c, JObject line)
		{
			try { c.Writer.WriteLine(line.ToString(Formatting.None)); }
			catch (Exception) { }
		}
	}
}
