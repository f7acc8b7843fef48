// Part of the stand-in engine, for the host: runs frames as Unity's player loop does (scene loads,
// Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then deferred destruction),
// with a fixed time step, and resets the engine's state between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private class PendingScene
		{
			public string Name;
			public AsyncOperation Operation;
			public int FramesLeft;
			public int TotalFrames;
		}

		private class PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		private static readonly List<GameObject> Objects = new List<GameObject>();
		private static readonly List<PendingDestroy> Destroys = new List<PendingDestroy>();
		private static readonly List<PendingScene> SceneLoads = new List<PendingScene>();
		private static readonly List<string> LogLines = new List<string>();
		private static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		// Called at the start of every frame, after input has advanced: the host injects its events here.
		public static event Action FrameStarted;

		public static bool QuitRequested { get; private set; }

		// Every line Debug wrote since the last reset, with its log type ("Error: ...").
		public static IReadOnlyList<string> Logs
		{
			get { return LogLines; }
		}

		public static int ErrorCount { get; private set; }

		// The scene a load was asked for and that is not built yet, or null.
		public static string PendingSceneName
		{
			get { return SceneLoads.Count > 0 ? SceneLoads[0].Name : null; }
		}

		public static string PersistentDataPath
		{
			set { Application.persistentDataPath = value; }
		}

		// Host hook: the project's script execution order (Unity's project setting): scripts of a type
		// with a lower number get Start, Update and LateUpdate before the others, which keep 0.
		public static void SetExecutionOrder(Type scriptType, int order)
		{
			ExecutionOrder[scriptType] = order;
		}

		private static int OrderOf(MonoBehaviour mono)
		{
			int order;
			return ExecutionOrder.TryGetValue(mono.GetType(), out order) ? order : 0;
		}

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			// Removed from the list when the frame ends (SceneObjects skips destroyed objects).
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return Objects.Where(go => !go.destroyed).ToList();
		}

		internal static void OnLog(string text, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				ErrorCount++;
			}
			LogLines.Add(type == LogType.Log ? text : type + ": " + text);
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			Destroys.Add(new PendingDestroy { Target = target, Time = delay > 0f ? Time.time + delay : float.NegativeInfinity });
		}

		internal static void DestroyNow(Object target)
		{
			Lifecycle.Destroy(target);
		}

		internal static void QueueSceneLoad(string name, AsyncOperation operation, int frames)
		{
			SceneLoads.Add(new PendingScene { Name = name, Operation = operation, FramesLeft = frames, TotalFrames = frames });
		}

		internal static void RequestQuit()
		{
			if (QuitRequested)
			{
				return;
			}
			QuitRequested = true;
			foreach (var behaviour in Behaviours())
			{
				Lifecycle.Send(behaviour, "OnApplicationQuit");
			}
		}

		internal static void DestroySceneObjects()
		{
			foreach (var go in SceneObjects().Where(o => o.transform.parent == null && !o.dontDestroyOnLoad).ToList())
			{
				Lifecycle.Destroy(go);
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			var result = new List<MonoBehaviour>();
			foreach (var go in Objects)
			{
				if (go.destroyed)
				{
					continue;
				}
				foreach (var component in go.components)
				{
					if (component is MonoBehaviour mono && !mono.destroyed)
					{
						result.Add(mono);
					}
				}
			}
			return ExecutionOrder.Count == 0 ? result : result.OrderBy(OrderOf).ToList();
		}

		private static void ResolveMessages(MonoBehaviour mono)
		{
			mono.messagesResolved = true;
			var update = Lifecycle.FindMessage(mono.GetType(), "Update");
			if (update != null)
			{
				mono.update = (Action)Delegate.CreateDelegate(typeof(Action), mono, update);
			}
			var lateUpdate = Lifecycle.FindMessage(mono.GetType(), "LateUpdate");
			if (lateUpdate != null)
			{
				mono.lateUpdate = (Action)Delegate.CreateDelegate(typeof(Action), mono, lateUpdate);
			}
			var onGUI = Lifecycle.FindMessage(mono.GetType(), "OnGUI");
			if (onGUI != null)
			{
				mono.onGUI = (Action)Delegate.CreateDelegate(typeof(Action), mono, onGUI);
			}
		}

		private static void Call(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static void RunStarts()
		{
			var queue = Lifecycle.StartQueue;
			while (queue.Count > 0)
			{
				int next = 0;
				for (int i = 1; i < queue.Count; i++)
				{
					if (OrderOf(queue[i]) < OrderOf(queue[next]))
					{
						next = i;
					}
				}
				var mono = queue[next];
				queue.RemoveAt(next);
				mono.startPending = false;
				if (mono.destroyed || mono.started || !mono.isActiveAndEnabled)
				{
					continue;
				}
				mono.started = true;
				Lifecycle.Send(mono, "Start");
			}
		}

		private static void RunSceneLoads()
		{
			if (SceneLoads.Count == 0)
			{
				return;
			}
			var load = SceneLoads[0];
			load.FramesLeft--;
			load.Operation.progress = Mathf.Min(0.9f, 0.9f * (load.TotalFrames - load.FramesLeft) / load.TotalFrames);
			if (load.FramesLeft > 0 || !load.Operation.allowSceneActivation)
			{
				return;
			}
			SceneLoads.RemoveAt(0);
			SceneManager.Build(load.Name);
			load.Operation.progress = 1f;
			load.Operation.isDone = true;
		}

		private static void RunDestroys()
		{
			if (Destroys.Count > 0)
			{
				var due = Destroys.Where(d => d.Time <= Time.time).ToList();
				foreach (var d in due)
				{
					Destroys.Remove(d);
				}
				foreach (var d in due)
				{
					Lifecycle.Destroy(d.Target);
				}
			}
			Objects.RemoveAll(go => go.destroyed);
		}

		// Builds a scene's root objects from a scene file (see AssetLoader) and activates them.
		public static List<GameObject> BuildScene(string file)
		{
			return AssetLoader.BuildScene(file);
		}

		// Runs one frame.
		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			var started = FrameStarted;
			if (started != null)
			{
				started();
			}
			RunSceneLoads();
			RunStarts();

			var behaviours = Behaviours();
			foreach (var mono in behaviours)
			{
				if (!mono.messagesResolved)
				{
					ResolveMessages(mono);
				}
				if (mono.update != null && mono.started && mono.isActiveAndEnabled)
				{
					Call(mono.update);
				}
			}
			Coroutines.Resume();
			Animator.Advance(Time.deltaTime);
			foreach (var mono in behaviours)
			{
				if (mono.lateUpdate != null && mono.started && mono.isActiveAndEnabled)
				{
					Call(mono.lateUpdate);
				}
			}
			// Immediate-mode GUI: one pass a frame, after LateUpdate.
			foreach (var mono in behaviours)
			{
				if (mono.onGUI != null && mono.started && mono.isActiveAndEnabled)
				{
					Call(mono.onGUI);
				}
			}
			Coroutines.ResumeEndOfFrame();
			RunDestroys();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
			{
				Frame();
			}
		}

		// Runs frames for a span of unscaled time.
		public static void RunSeconds(float seconds)
		{
			RunFrames(Mathf.CeilToInt(seconds / Time.FrameStep - 0.001f));
		}

		// Forgets every object, coroutine, loaded asset and engine setting (between tests).
		public static void Reset()
		{
			foreach (var go in Objects)
			{
				go.destroyed = true;
				foreach (var component in go.components)
				{
					component.destroyed = true;
				}
			}
			Objects.Clear();
			Destroys.Clear();
			SceneLoads.Clear();
			LogLines.Clear();
			ErrorCount = 0;
			QuitRequested = false;
			FrameStarted = null;
			Lifecycle.StartQueue.Clear();
			ExecutionOrder.Clear();
			Coroutines.Clear();
			Time.Reset();
			Resources.ClearCache();
			Application.Reset();
			SceneManager.Reset();
			SceneManager.ClearBuilders();
		}
	}
}
