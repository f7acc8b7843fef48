// Stand-in for FMOD's low-level FMOD.System: it holds the master channel group.
namespace FMOD
{
	public class System
	{
		private readonly ChannelGroup _masterChannelGroup = new ChannelGroup();

		internal System()
		{
		}

		public RESULT getMasterChannelGroup(out ChannelGroup channelGroup)
		{
			channelGroup = _masterChannelGroup;
			return RESULT.OK;
		}
	}
}
