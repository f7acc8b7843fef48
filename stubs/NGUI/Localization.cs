// Stand-in for NGUI's Localization: the key table of the game's texts. A table is a dictionary of
// key -> one text per language, whose "KEY" row names the languages. It is read on first use from
// the asset "Localization" under Resources (Localization.json: {"KEY": [languages], key: [texts]}),
// as NGUI reads its Localization asset. With no table, the current language is the only known one.
// Changing the language sends OnLocalize to every script in the scene.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

public static class Localization
{
	private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	private static string[] mLanguages;
	private static string mLanguage;
	private static bool mLoaded;

	// Host hook as well: setting a table loads it (its "KEY" row names the languages).
	public static Dictionary<string, string[]> dictionary
	{
		get
		{
			Load();
			return mDictionary;
		}
		set
		{
			mLoaded = true;
			mDictionary = value ?? new Dictionary<string, string[]>();
			mLanguages = mDictionary.TryGetValue("KEY", out var names) ? names : null;
		}
	}

	public static string[] knownLanguages
	{
		get
		{
			Load();
			return mLanguages ?? new[] { language };
		}
	}

	private static void Load()
	{
		if (mLoaded)
		{
			return;
		}
		mLoaded = true;
		string file = Path.Combine(Resources.Root, "Localization.json");
		if (File.Exists(file))
		{
			dictionary = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(file));
		}
	}

	public static string language
	{
		get
		{
			if (mLanguage == null)
			{
				mLanguage = PlayerPrefs.GetString("Language", "English");
			}
			return mLanguage;
		}
		set
		{
			if (value == null || value == language)
			{
				return;
			}
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			Broadcast("OnLocalize");
		}
	}

	public static bool Exists(string key)
	{
		return key != null && dictionary.ContainsKey(key);
	}

	// The key's text in the current language, else in the first language (as NGUI falls back); the
	// key itself when the table has no such key.
	public static string Get(string key)
	{
		if (key == null || !dictionary.TryGetValue(key, out var texts) || texts.Length == 0)
		{
			return key;
		}
		int index = System.Array.IndexOf(knownLanguages, language);
		return index >= 0 && index < texts.Length && !string.IsNullOrEmpty(texts[index]) ? texts[index] : texts[0];
	}

	private static void Broadcast(string message)
	{
		foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
		{
			var method = FindMethod(mb.GetType(), message);
			if (method == null || mb == null)
			{
				continue;
			}
			try
			{
				method.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}

	private static MethodInfo FindMethod(System.Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			var method = t.GetMethod(name, flags, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				return method;
			}
		}
		return null;
	}
}
