// Stand-in for FMOD's Unity integration FMODUnity.RuntimeManager: makes event instances and holds the
// low-level system; nothing is loaded and nothing plays.
using FMOD.Studio;

namespace FMODUnity
{
	public static class RuntimeManager
	{
		private static readonly FMOD.System LowLevel = new FMOD.System();

		public static FMOD.System LowlevelSystem
		{
			get { return LowLevel; }
		}

		public static EventInstance CreateInstance(string path)
		{
			return new EventInstance(path);
		}
	}
}
