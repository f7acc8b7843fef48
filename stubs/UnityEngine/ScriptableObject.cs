// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset; Awake and OnEnable run when it is
// created or loaded.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = "";
			Lifecycle.SendAsset(asset, "Awake");
			Lifecycle.SendAsset(asset, "OnEnable");
			return asset;
		}
	}
}
