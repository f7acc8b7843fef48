// Stand-in for Unity's UnityEngine.Resources: loads the JSON assets under the Resources folder (one file
// an asset at "<path>.json": ScriptableObjects, prefabs, art placeholders). The same path gives the same
// instance, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		private static string _root;
		private static Dictionary<string, string> _files;
		private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

		// The folder that holds the assets: "Resources" beside the program.
		public static string Root
		{
			get { return _root ?? (_root = Path.Combine(AppContext.BaseDirectory, "Resources")); }
		}

		private static Dictionary<string, string> Files
		{
			get
			{
				if (_files == null)
				{
					_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					if (Directory.Exists(Root))
					{
						foreach (var file in Directory.GetFiles(Root, "*.json", SearchOption.AllDirectories))
						{
							string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
							_files[relative.Substring(0, relative.Length - ".json".Length)] = file;
						}
					}
				}
				return _files;
			}
		}

		internal static void ClearCache()
		{
			Loaded.Clear();
			_files = null;
		}

		private static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		private static Object LoadAsset(string path)
		{
			path = Normalize(path);
			if (Loaded.TryGetValue(path.ToLowerInvariant(), out var cached))
			{
				return cached;
			}
			if (!Files.TryGetValue(path, out var file))
			{
				return null;
			}
			var asset = AssetLoader.LoadAssetFile(file, Path.GetFileNameWithoutExtension(file), a => Loaded[path.ToLowerInvariant()] = a);
			Loaded[path.ToLowerInvariant()] = asset;
			return asset;
		}

		// What an asset gives for a requested type: itself, or a prefab's component of that type.
		internal static Object As(Object asset, Type type)
		{
			if (asset == null || type == null || type.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		public static Object Load(string path)
		{
			return LoadAsset(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)As(LoadAsset(path), typeof(T));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Normalize(path);
			var result = new List<Object>();
			foreach (var key in Files.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
			{
				if (folder.Length > 0 && !key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase)
					&& !string.Equals(key, folder, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				var asset = As(LoadAsset(key), systemTypeInstance);
				if (asset != null)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			// Loads at once and returns a request that is already done, with progress 1. Unity
			// loads in the background and completes the request on a later frame.
			return new ResourceRequest { asset = Load<T>(path), progress = 1f, isDone = true };
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing: every asset stays in the Loaded cache, and the returned operation is
			// already done. Unity unloads assets that nothing references.
			return new AsyncOperation { progress = 1f, isDone = true };
		}
	}
}
