// Stand-in for the game's server: the console start. Runs until standard input closes, Ctrl+C or
// SIGTERM (with --no-stdin, standard input is not read).
//   GameServer [--port 7483] [--state <file.json>] [--no-stdin]
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = Server.DefaultPort;
			string stateFile = null;
			bool readStdin = true;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i] == "--state" && i + 1 < args.Length)
				{
					stateFile = args[++i];
				}
				else if (args[i] == "--no-stdin")
				{
					readStdin = false;
				}
				else
				{
					Console.Error.WriteLine("usage: GameServer [--port 7483] [--state <file.json>] [--no-stdin]");
					return 2;
				}
			}

			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				done.Set();
			};
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
			{
				context.Cancel = true;
				done.Set();
			}))
			using (Server server = Server.Start(port, stateFile))
			{
				Console.WriteLine("Game server stand-in listening on " + server.Url);
				if (readStdin)
				{
					new Thread(() =>
					{
						while (Console.In.ReadLine() != null)
						{
						}
						done.Set();
					}) { IsBackground = true }.Start();
				}
				done.Wait();
			}
			return 0;
		}
	}
}
