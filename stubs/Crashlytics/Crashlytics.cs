// Stand-in for Fabric's Fabric.Crashlytics.Crashlytics: crash reports go nowhere here. (It must not
// log: the game calls it from its own log handler.)
namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void SetDebugMode(bool debugMode)
		{
		}

		public static void SetKeyValue(string key, string value)
		{
		}

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
		}
	}
}
