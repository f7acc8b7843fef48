// Stand-in for Unity's UnityEngine.QualitySettings: keeps the values set on it (not the quality level,
// which nothing reads).
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;

		// There is nothing to draw, so the level changes nothing.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}
}
