// The host's entry point: `ShortFusedHost [--data DIR] [commands-file]` reads commands from the file or stdin.
using System;
using System.IO;

namespace ShortFusedHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataDir = "savedata";
			string file = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
					dataDir = args[++i];
				else if (args[i] == "--help" || args[i] == "-h")
				{
					Console.WriteLine("usage: ShortFusedHost [--data DIR] [commands-file]");
					Console.WriteLine("commands: wait S | click NAME | swipe DX DY | key KEY | show | pause | resume | quit | ntp [start|stop|offset T] | metrics [start|stop]");
					return 0;
				}
				else
					file = args[i];
			}

			var game = new Game(dataDir);
			game.Start();
			using (var input = file != null ? new StreamReader(file) : Console.In)
			{
				string line;
				while (!game.Exited && (line = input.ReadLine()) != null)
				{
					Console.Write(game.Execute(line));
					Console.Out.Flush();
				}
			}
			return 0;
		}
	}
}
