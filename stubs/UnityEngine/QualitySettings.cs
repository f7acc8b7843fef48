// Stand-in for Unity's UnityEngine.QualitySettings: keeps the values set on it.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int _qualityLevel;

		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;

		public static int GetQualityLevel()
		{
			return _qualityLevel;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			_qualityLevel = index;
		}

		// Host hook: back to the defaults.
		public static void Reset()
		{
			_qualityLevel = 0;
			antiAliasing = 0;
			vSyncCount = 1;
		}
	}
}
