// Stand-in for Unity's UnityEngine.Application: reports this machine (a Linux player, not the editor;
// a test may play as another platform); Quit asks the host to stop.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string _persistentDataPath;

		public static event LogCallback logMessageReceived;

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		// Test hook: a test may play as another platform (Unity's is read-only).
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static bool runInBackground { get; set; }

		public static int targetFrameRate { get; set; }

		// The last URL the game asked to open; nothing is opened here.
		public static string lastOpenedURL { get; private set; }

		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				}
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			internal set { _persistentDataPath = value; }
		}

		public static void Quit()
		{
			EngineLoop.RequestQuit();
		}

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
		}

		private static bool _raisingLog;

		// A log written by a handler does not reach the handlers again, as in Unity.
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var handler = logMessageReceived;
			if (handler == null || _raisingLog)
			{
				return;
			}
			_raisingLog = true;
			try
			{
				handler(condition, stackTrace, type);
			}
			finally
			{
				_raisingLog = false;
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			lastOpenedURL = null;
			_raisingLog = false;
		}
	}
}
