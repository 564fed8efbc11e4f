// Stands in for the game's server: the console program, `GameServer <http-port> [chat-port]` (chat port defaults to http-port + 1); it runs until its input ends or "quit".
using System;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !int.TryParse(args[0], out int port))
			{
				Console.Error.WriteLine("usage: GameServer <http-port> [chat-port]");
				return 2;
			}
			int chatPort = args.Length > 1 && int.TryParse(args[1], out int c) ? c : port + 1;
			var server = new Server(port, chatPort).Start();
			Console.WriteLine("GameServer on http://127.0.0.1:" + port + "/ chat 127.0.0.1:" + chatPort);
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
			}
			if (line == null)
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			server.Stop();
			return 0;
		}
	}
}
