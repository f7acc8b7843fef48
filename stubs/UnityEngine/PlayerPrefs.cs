// Stand-in for Unity's UnityEngine.PlayerPrefs: typed preferences kept in memory. When the host
// sets FilePath, Save() writes them there as JSON and Load() reads them back.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly object Sync = new object();
		private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		// Null keeps the preferences in memory only.
		public static string FilePath { get; set; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key)
		{
			lock (Sync)
				return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (Sync)
				if (key != null)
					Values.Remove(key);
		}

		public static void DeleteAll()
		{
			lock (Sync)
				Values.Clear();
		}

		public static void Save()
		{
			string path = FilePath;
			if (string.IsNullOrEmpty(path))
				return;
			PrefsFile file = new PrefsFile();
			lock (Sync)
			{
				foreach (KeyValuePair<string, object> pair in Values)
				{
					if (pair.Value is int)
						file.Ints[pair.Key] = (int)pair.Value;
					else if (pair.Value is float)
						file.Floats[pair.Key] = (float)pair.Value;
					else
						file.Strings[pair.Key] = (string)pair.Value;
				}
			}
			string directory = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(directory))
				Directory.CreateDirectory(directory);
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(file, Formatting.Indented));
			File.Move(temp, path, true);
		}

		// Replaces what is in memory with the file's contents; false (and nothing changed) when
		// FilePath is unset or the file does not exist.
		public static bool Load()
		{
			string path = FilePath;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return false;
			PrefsFile file = JsonConvert.DeserializeObject<PrefsFile>(File.ReadAllText(path)) ?? new PrefsFile();
			lock (Sync)
			{
				Values.Clear();
				if (file.Ints != null)
					foreach (KeyValuePair<string, int> pair in file.Ints)
						Values[pair.Key] = pair.Value;
				if (file.Floats != null)
					foreach (KeyValuePair<string, float> pair in file.Floats)
						Values[pair.Key] = pair.Value;
				if (file.Strings != null)
					foreach (KeyValuePair<string, string> pair in file.Strings)
						Values[pair.Key] = pair.Value;
			}
			return true;
		}

		private static void Set(string key, object value)
		{
			lock (Sync)
				Values[key] = value;
		}

		// A key stored with another type reads as the default, as in Unity.
		private static T Get<T>(string key, T defaultValue)
		{
			lock (Sync)
			{
				object value;
				if (key != null && Values.TryGetValue(key, out value) && value is T)
					return (T)value;
				return defaultValue;
			}
		}

		private class PrefsFile
		{
			public Dictionary<string, int> Ints = new Dictionary<string, int>();
			public Dictionary<string, float> Floats = new Dictionary<string, float>();
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
		}
	}
}
