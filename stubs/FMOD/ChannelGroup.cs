// Stand-in for FMOD's FMOD.ChannelGroup: a mixer group; it plays nothing, so pausing changes nothing.
namespace FMOD
{
	public class ChannelGroup
	{
		internal ChannelGroup()
		{
		}

		public RESULT setPaused(bool paused)
		{
			return RESULT.OK;
		}
	}
}
