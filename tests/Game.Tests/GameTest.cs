using System;
using System.IO;
using Host;
using UnityEngine;

namespace Game.Tests
{
	// Each test starts from a fresh engine and fresh game statics, with PlayerPrefs in memory and the
	// files the game writes in a folder of its own, and drives the game the way the program does (scene
	// builders, typed commands, frames).
	public abstract class GameTest : IDisposable
	{
		protected readonly StringWriter Output = new StringWriter();
		private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "GameTest-" + Guid.NewGuid());

		protected GameTest()
		{
			EngineLoop.Reset();
			StaticState.Restore();
			EngineLoop.PersistentDataPath = _dataFolder;
		}

		public virtual void Dispose()
		{
			if (Directory.Exists(_dataFolder))
			{
				Directory.Delete(_dataFolder, true);
			}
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
