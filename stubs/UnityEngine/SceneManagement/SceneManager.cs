// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: loading a scene destroys every object
// not kept with DontDestroyOnLoad, then builds the scene through the builder the host registered
// under its name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

		// The scene that was loaded last.
		public static string activeSceneName { get; private set; }

		// Host: registers what builds a scene's root objects.
		public static void RegisterSceneBuilder(string sceneName, Action builder)
		{
			Builders[sceneName] = builder;
		}

		public static void LoadScene(string sceneName)
		{
			// Unity completes a synchronous load at the start of the next frame.
			EngineLoop.QueueSceneLoad(sceneName, new AsyncOperation(), 1);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var operation = new AsyncOperation();
			EngineLoop.QueueSceneLoad(sceneName, operation, 5);
			return operation;
		}

		internal static void Build(string sceneName)
		{
			EngineLoop.DestroySceneObjects();
			activeSceneName = sceneName;
			Debug.Log("Scene loaded: " + sceneName);
			if (Builders.TryGetValue(sceneName, out var builder))
			{
				builder();
			}
			else
			{
				Debug.LogWarning("Scene '" + sceneName + "' has no builder in this host yet; nothing is built.");
			}
		}

		internal static void Reset()
		{
			activeSceneName = null;
		}

		internal static void ClearBuilders()
		{
			Builders.Clear();
		}
	}
}
