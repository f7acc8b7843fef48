// The program's entry point: starts the game server's stand-in on its own thread (unless another
// program holds its port), then the game on the stand-in engine, and reads typed commands from
// standard input, one a line, until "quit" or the end of input; the server stops with the program.
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			PlayerPrefs.FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			PlayerPrefs.Load();
			GameServer.Server server = StartServer();
			try
			{
				GameHost.Start();
				EngineLoop.RunFrames(1);

				string line;
				while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
				{
					GameHost.Execute(line, Console.Out);
				}
				if (!EngineLoop.QuitRequested)
				{
					Application.Quit();
				}
				PlayerPrefs.Save();
			}
			finally
			{
				if (server != null)
				{
					server.Stop();
				}
			}
			return 0;
		}

		// What the server keeps is saved beside the PlayerPrefs. Null when the port is taken: the game
		// then talks to whatever listens there.
		private static GameServer.Server StartServer()
		{
			try
			{
				return GameServer.Server.Start(GameServer.Server.DefaultPort, Path.Combine(Application.persistentDataPath, "GameServer.json"));
			}
			catch (HttpListenerException e)
			{
				Console.WriteLine("Game server stand-in not started (" + e.Message + ")");
				return null;
			}
		}
	}
}
