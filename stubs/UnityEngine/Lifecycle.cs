// Part of the stand-in engine: sends Unity's messages (Awake, OnEnable, Start, OnDisable, OnDestroy, ...)
// to scripts by name, as Unity does, and carries out activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();

		internal static MethodInfo FindMessage(Type type, string message, Type[] parameters = null)
		{
			var key = (type, message);
			if (Methods.TryGetValue(key, out var cached))
			{
				return cached;
			}
			MethodInfo found = null;
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, parameters ?? Type.EmptyTypes, null);
				if (found != null)
				{
					break;
				}
			}
			Methods[key] = found;
			return found;
		}

		internal static bool HasMessage(Object target, string message)
		{
			return FindMessage(target.GetType(), message) != null;
		}

		internal static void Send(Object target, string message, params object[] args)
		{
			var types = args.Length == 0 ? null : args.Select(a => a.GetType()).ToArray();
			var method = FindMessage(target.GetType(), message, types);
			if (method == null)
			{
				return;
			}
			object result;
			try
			{
				result = method.Invoke(target, args.Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			// Here a message that returns an IEnumerator runs as a coroutine whatever the message
			// is, Awake included. Unity does not run Awake as a coroutine and logs a script error
			// instead.
			if (result is IEnumerator routine && target is MonoBehaviour behaviour)
			{
				behaviour.StartCoroutine(routine);
			}
		}

		internal static void SendAsset(ScriptableObject asset, string message)
		{
			Send(asset, message);
		}

		internal static void Awake(Component component)
		{
			if (component.awoken)
			{
				return;
			}
			component.awoken = true;
			if (component is MonoBehaviour)
			{
				Send(component, "Awake");
			}
		}

		internal static void EnableIfActive(Component component)
		{
			var behaviour = component as Behaviour;
			if (behaviour == null || component.destroyed || !behaviour.enabled || !component.gameObject.activeInHierarchy)
			{
				return;
			}
			Send(behaviour, "OnEnable");
			if (behaviour is MonoBehaviour mono && !mono.started && !mono.startPending)
			{
				mono.startPending = true;
				StartQueue.Add(mono);
			}
		}

		private static List<GameObject> ActiveSubtree(GameObject root)
		{
			var result = new List<GameObject>();
			var stack = new Stack<GameObject>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				var go = stack.Pop();
				result.Add(go);
				for (int i = go.transform.children.Count - 1; i >= 0; i--)
				{
					var child = go.transform.children[i].gameObject;
					if (child.activeSelf)
					{
						stack.Push(child);
					}
				}
			}
			return result;
		}

		internal static void Activate(GameObject root)
		{
			foreach (var go in ActiveSubtree(root))
			{
				foreach (var component in go.components.ToList())
				{
					if (!component.destroyed && go.activeInHierarchy)
					{
						Awake(component);
						EnableIfActive(component);
					}
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			foreach (var go in ActiveSubtree(root))
			{
				foreach (var component in go.components.ToList())
				{
					if (component is Behaviour behaviour && behaviour.awoken && behaviour.enabled && !behaviour.destroyed)
					{
						Send(behaviour, "OnDisable");
					}
					if (component is MonoBehaviour mono)
					{
						Coroutines.StopAll(mono);
					}
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			switch (obj)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform transform:
					Debug.LogError("Destroying the transform component is not permitted: " + transform.name);
					break;
				case Component component:
					DestroyComponent(component, true);
					break;
				case ScriptableObject asset:
					Send(asset, "OnDisable");
					Send(asset, "OnDestroy");
					asset.destroyed = true;
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		private static void DestroyComponent(Component component, bool detach)
		{
			if (component.destroyed)
			{
				return;
			}
			var go = component.gameObject;
			if (component is Behaviour behaviour && behaviour.awoken && behaviour.enabled && go.activeInHierarchy)
			{
				Send(behaviour, "OnDisable");
			}
			if (component is MonoBehaviour mono)
			{
				Coroutines.StopAll(mono);
				if (mono.awoken)
				{
					Send(mono, "OnDestroy");
				}
			}
			component.destroyed = true;
			if (detach)
			{
				go.components.Remove(component);
			}
		}

		private static void DestroyGameObject(GameObject root)
		{
			if (root.activeInHierarchy)
			{
				Deactivate(root);
			}
			var all = new List<GameObject>();
			var stack = new Stack<GameObject>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				var go = stack.Pop();
				all.Add(go);
				foreach (var child in go.transform.children)
				{
					stack.Push(child.gameObject);
				}
			}
			foreach (var go in all)
			{
				foreach (var component in go.components.ToList())
				{
					if (component is MonoBehaviour mono)
					{
						Coroutines.StopAll(mono);
						if (mono.awoken && !mono.destroyed)
						{
							Send(mono, "OnDestroy");
						}
					}
					component.destroyed = true;
				}
			}
			root.transform.DetachFromParent();
			foreach (var go in all)
			{
				go.destroyed = true;
				EngineLoop.Unregister(go);
			}
		}
	}
}
