using UnityEngine;

/// <summary>
/// The game's log, a drop-in for UnityEngine.Debug (files alias it as Debug). Plain messages are
/// written only in debug builds; warnings and errors always.
/// </summary>
public static class FFDebug
{
	public static void Log(object message)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(message);
		}
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
