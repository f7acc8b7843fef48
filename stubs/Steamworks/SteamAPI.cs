// Stand-in for Steamworks.NET's Steamworks.SteamAPI: there is no Steam client here. Init succeeds as
// a local session, no relaunch is ever needed, and there are no callbacks to run.
namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return true;
		}

		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
