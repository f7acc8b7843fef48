// Stand-in for Unity's UnityEngine.Screen: a portrait phone screen by default. The host may
// change the size with the setters or SetResolution, and the modes with SetResolutions.
namespace UnityEngine
{
	public static class Screen
	{
		public const int DefaultWidth = 1080;
		public const int DefaultHeight = 1920;
		public const float DefaultDpi = 326f;

		private static Resolution[] _resolutions;

		public static int width { get; set; } = DefaultWidth;
		public static int height { get; set; } = DefaultHeight;
		public static float dpi { get; set; } = DefaultDpi;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		// The modes the host set, or else the current size alone, as a phone reports it.
		public static Resolution[] resolutions
		{
			get
			{
				if (_resolutions != null)
					return (Resolution[])_resolutions.Clone();
				return new[] { new Resolution { width = width, height = height, refreshRate = 60 } };
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		// Host hook: the display modes `resolutions` lists (null: the current size alone).
		public static void SetResolutions(params Resolution[] modes)
		{
			_resolutions = modes == null ? null : (Resolution[])modes.Clone();
		}

		// Host hook: back to the defaults.
		public static void Reset()
		{
			width = DefaultWidth;
			height = DefaultHeight;
			dpi = DefaultDpi;
			fullScreen = true;
			sleepTimeout = SleepTimeout.SystemSetting;
			_resolutions = null;
		}
	}
}
