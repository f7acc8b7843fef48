// Stand-in for Unity's UnityEngine.Debug: writes to standard output and raises
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		/// <summary>
		/// The context argument is ignored; Unity's console highlights that object.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message, null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, Environment.StackTrace);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, Environment.StackTrace);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
			{
				Console.Out.WriteLine(text);
			}
			else
			{
				Console.Out.WriteLine(type + ": " + text);
				if (type == LogType.Exception && stackTrace != null)
				{
					Console.Out.WriteLine(stackTrace);
				}
			}
			EngineLoop.OnLog(text, stackTrace, type);
			Application.RaiseLog(text, stackTrace ?? "", type);
		}
	}
}
