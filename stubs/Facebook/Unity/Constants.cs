// Stand-in for the Facebook SDK's Facebook.Unity.Constants: this is not a mobile platform.
namespace Facebook.Unity
{
	public static class Constants
	{
		public static bool IsMobile
		{
			get { return false; }
		}
	}
}
