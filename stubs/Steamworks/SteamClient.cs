// Stand-in for Steamworks.NET's Steamworks.SteamClient and its warning hook delegate: no Steam client
// sends warnings here.
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public static class SteamClient
	{
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pfnFunction)
		{
		}
	}
}
