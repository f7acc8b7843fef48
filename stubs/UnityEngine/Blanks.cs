// Part of the stand-in engine: art is a blank placeholder. Where a scene object or prefab leaves a
// serialized reference of one of the game's scripts unset and its type is the engine's or a UI
// library's (a widget, a GameObject, a sprite, a material, ...), loading gives it a blank object of that
// type, so a screen opens without its art.
using System;
using System.Linq;

namespace UnityEngine
{
	internal static class Blanks
	{
		private static bool IsStandIn(Type type)
		{
			return type.Assembly == typeof(Object).Assembly;
		}

		// A blank UI root or UI camera would join the UI's lists of live roots and cameras.
		private static bool MayBeBlank(Type type)
		{
			return type != typeof(UIRoot) && type != typeof(UICamera);
		}

		internal static void Fill(GameObject root)
		{
			foreach (var component in root.GetComponentsInChildren<Component>(true).ToList())
			{
				if (component is Transform || IsStandIn(component.GetType()))
				{
					continue;
				}
				foreach (var field in SerializedFields.Fields(component.GetType()))
				{
					var type = field.FieldType;
					if (!typeof(Object).IsAssignableFrom(type) || !IsStandIn(type) || !MayBeBlank(type) || type.IsAbstract && type != typeof(Object)
						|| (Object)field.GetValue(component) != null)
					{
						continue;
					}
					var blank = Create(type, field.Name, component.gameObject);
					if (blank != null)
					{
						field.SetValue(component, blank);
					}
				}
			}
		}

		private static Object Create(Type type, string name, GameObject owner)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, owner.isPrefabAsset);
				go.transform.SetParent(owner.transform, false);
				Object result = go;
				if (type != typeof(GameObject))
				{
					result = go.AddComponentWithoutMessages(type);
				}
				if (go.activeInHierarchy)
				{
					Lifecycle.Activate(go);
				}
				return result;
			}
			if (type == typeof(Object))
			{
				return null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var asset = ScriptableObject.CreateInstance(type);
				asset.name = name;
				return asset;
			}
			var art = (Object)Activator.CreateInstance(type, true);
			art.name = name;
			return art;
		}
	}
}
