// The program's entry point: starts the game on the stand-in engine and reads typed commands from
// standard input, one a line, until "quit" or the end of input.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			PlayerPrefs.FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			PlayerPrefs.Load();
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
			return 0;
		}
	}
}
