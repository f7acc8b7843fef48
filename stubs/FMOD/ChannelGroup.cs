// Stand-in for FMOD's FMOD.ChannelGroup: a mixer group; it keeps its paused flag and plays nothing.
namespace FMOD
{
	public class ChannelGroup
	{
		internal ChannelGroup()
		{
		}

		// Host/test read-out: the last value given to setPaused.
		public bool Paused { get; private set; }

		public RESULT setPaused(bool paused)
		{
			Paused = paused;
			return RESULT.OK;
		}
	}
}
