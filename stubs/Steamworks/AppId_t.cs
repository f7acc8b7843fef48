// Stand-in for Steamworks.NET's Steamworks.AppId_t: a Steam app id (the game names only the invalid
// one, 0).
namespace Steamworks
{
	public struct AppId_t
	{
		public static readonly AppId_t Invalid = default(AppId_t);
	}
}
