// Part of the stand-in engine: Instantiate. A GameObject is copied with its children and its components'
// serialized fields and enabled flags; references inside the copied hierarchy point to the copies; the
// copy's name ends in "(Clone)"; Awake and OnEnable run once all fields are set. An asset is copied by
// its serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject go)
			{
				return CloneTree(go, position, rotation, parent, null);
			}
			if (original is Component component)
			{
				Component clone = null;
				CloneTree(component.gameObject, position, rotation, parent, map => clone = (Component)map[component]);
				return clone;
			}
			return CloneAsset(original);
		}

		private static Object CloneAsset(Object original)
		{
			var type = original.GetType();
			Object clone;
			if (type.Assembly == typeof(Object).Assembly && !(original is ScriptableObject))
			{
				// The engine's own assets (materials, meshes, ...) keep their state in private fields.
				clone = (Object)Activator.CreateInstance(type, true);
				for (var t = type; t != typeof(Object); t = t.BaseType)
				{
					foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						field.SetValue(clone, SerializedFields.Copy(field.GetValue(original), null, 0));
					}
				}
			}
			else
			{
				clone = (Object)Activator.CreateInstance(type, true);
				SerializedFields.CopyFields(original, clone, null);
			}
			clone.name = original.name + "(Clone)";
			if (clone is ScriptableObject asset)
			{
				Lifecycle.SendAsset(asset, "Awake");
				Lifecycle.SendAsset(asset, "OnEnable");
			}
			return clone;
		}

		private static GameObject CloneTree(GameObject original, Vector3? position, Quaternion? rotation, Transform parent,
			Action<Dictionary<Object, Object>> onMapped)
		{
			var map = new Dictionary<Object, Object>();
			var root = Shadow(original, map);
			foreach (var pair in map)
			{
				if (pair.Key is Component source)
				{
					SerializedFields.CopyFields(source, pair.Value, map);
				}
				if (pair.Key is Behaviour behaviour)
				{
					((Behaviour)pair.Value).enabled = behaviour.enabled;
				}
			}
			root.name = original.name + "(Clone)";
			if (parent != null)
			{
				root.transform.SetParent(parent, false);
			}
			if (position.HasValue)
			{
				root.transform.position = position.Value;
			}
			if (rotation.HasValue)
			{
				root.transform.rotation = rotation.Value;
			}
			if (onMapped != null)
			{
				onMapped(map);
			}
			if (original.activeSelf)
			{
				root.SetActive(true);
			}
			return root;
		}

		// Makes the copies of a hierarchy's objects and components (fields not yet set, root inactive).
		private static GameObject Shadow(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false);
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			foreach (var component in source.components)
			{
				if (component.destroyed)
				{
					continue;
				}
				map[component] = go.AddComponentWithoutMessages(component.GetType());
			}
			go.SetActiveWithoutMessages(false);
			foreach (var child in source.transform.children)
			{
				var childCopy = Shadow(child.gameObject, map);
				childCopy.transform.SetParent(go.transform, false);
				childCopy.SetActiveWithoutMessages(child.gameObject.activeSelf);
			}
			return go;
		}
	}
}
