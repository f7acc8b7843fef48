// Stand-in for Unity's UnityEngine.Screen: a portrait phone screen by default. The host may
// change the size with the setters or SetResolution.
namespace UnityEngine
{
	public static class Screen
	{
		public const int DefaultWidth = 1080;
		public const int DefaultHeight = 1920;
		public const float DefaultDpi = 326f;

		public static int width { get; set; } = DefaultWidth;
		public static int height { get; set; } = DefaultHeight;
		public static float dpi { get; } = DefaultDpi;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		// The current size alone, as a phone reports it.
		public static Resolution[] resolutions
		{
			get { return new[] { new Resolution { width = width, height = height, refreshRate = 60 } }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
