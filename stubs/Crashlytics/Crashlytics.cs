// Stand-in for Fabric's Fabric.Crashlytics.Crashlytics: crash reports go nowhere here; the keys and
// exceptions the game records are kept for tests to read. (It must not log: the game calls it from
// its own log handler.)
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>();
		private static readonly List<string> Exceptions = new List<string>();

		// Test read-outs: the custom keys set and the exceptions recorded ("name: reason") in this run.
		public static IReadOnlyDictionary<string, string> KeyValues
		{
			get { return Keys; }
		}

		public static IReadOnlyList<string> RecordedExceptions
		{
			get { return Exceptions; }
		}

		public static void SetDebugMode(bool debugMode)
		{
		}

		public static void SetKeyValue(string key, string value)
		{
			Keys[key] = value;
		}

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			Exceptions.Add(name + ": " + reason);
		}
	}
}
