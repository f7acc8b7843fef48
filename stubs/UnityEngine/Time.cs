// Stand-in for Unity's UnityEngine.Time: a fixed frame step, so that runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameStep = 1f / 60f;

		private static float _timeScale = 1f;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime > 0f ? deltaTime : FrameStep; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameStep;
			deltaTime = FrameStep * _timeScale;
			time += deltaTime;
			unscaledTime += FrameStep;
			// realtimeSinceStartup advances by the fixed step, not by wall-clock time as in Unity.
			realtimeSinceStartup += FrameStep;
		}

		internal static void Reset()
		{
			_timeScale = 1f;
			time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
