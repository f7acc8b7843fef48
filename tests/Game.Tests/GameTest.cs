using System.IO;
using Host;
using UnityEngine;

namespace Game.Tests
{
	// Each test starts from a fresh engine and fresh game statics, with PlayerPrefs in memory, and drives
	// the game the way the program does (scene builders, typed commands, frames).
	public abstract class GameTest
	{
		protected readonly StringWriter Output = new StringWriter();

		protected GameTest()
		{
			EngineLoop.Reset();
			StaticState.Restore();
		}

		protected void Run(params string[] commands)
		{
			foreach (var command in commands)
			{
				GameHost.Execute(command, Output);
			}
		}

		protected static void Frames(int count)
		{
			EngineLoop.RunFrames(count);
		}
	}
}
