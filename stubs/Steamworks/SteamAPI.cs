// Stand-in for Steamworks.NET's Steamworks.SteamAPI: there is no Steam client here. Init fails, the
// launch check asks for a relaunch through Steam (which never comes), and there are no callbacks to run.
namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return false;
		}

		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return true;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
