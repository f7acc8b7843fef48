// Stand-in for FMOD's Unity integration FMODUnity.RuntimeManager: makes event instances and holds the
// low-level system; nothing is loaded and nothing plays. The instances made are kept, in order, for
// tests to read.
using System.Collections.Generic;
using FMOD.Studio;

namespace FMODUnity
{
	public static class RuntimeManager
	{
		private static readonly FMOD.System LowLevel = new FMOD.System();
		private static readonly List<EventInstance> Created = new List<EventInstance>();

		// Test read-out: every event instance made in this run.
		public static IReadOnlyList<EventInstance> Instances
		{
			get { return Created; }
		}

		public static FMOD.System LowlevelSystem
		{
			get { return LowLevel; }
		}

		public static EventInstance CreateInstance(string path)
		{
			var instance = new EventInstance(path);
			Created.Add(instance);
			return instance;
		}
	}
}
