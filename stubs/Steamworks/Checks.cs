// Stand-in for Steamworks.NET's start-up self checks Steamworks.Packsize and Steamworks.DllCheck:
// there is no native library here to mismatch.
namespace Steamworks
{
	public static class Packsize
	{
		public static bool Test()
		{
			return true;
		}
	}

	public static class DllCheck
	{
		public static bool Test()
		{
			return true;
		}
	}
}
