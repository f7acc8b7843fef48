// Stand-in for NGUI's Localization: the key table of the game's texts. A table is a dictionary of
// key -> one text per language, whose "KEY" row names the languages. When none is loaded (none
// ships), Get returns the key itself and the current language is the only known one. Changing the
// language sends OnLocalize to every script in the scene.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Localization
{
	private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	private static string[] mLanguages;
	private static string mLanguage;

	// Host hook as well: setting a table loads it (its "KEY" row names the languages).
	public static Dictionary<string, string[]> dictionary
	{
		get { return mDictionary; }
		set
		{
			mDictionary = value ?? new Dictionary<string, string[]>();
			mLanguages = mDictionary.TryGetValue("KEY", out var names) ? names : null;
		}
	}

	public static string[] knownLanguages
	{
		get { return mLanguages ?? new[] { language }; }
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
		return key != null && mDictionary.ContainsKey(key);
	}

	// The key's text in the current language; the key itself when there is none.
	public static string Get(string key)
	{
		if (key == null)
		{
			return null;
		}
		int index = mLanguages == null ? -1 : System.Array.IndexOf(mLanguages, language);
		if (index >= 0 && mDictionary.TryGetValue(key, out var texts) && index < texts.Length && texts[index] != null)
		{
			return texts[index];
		}
		return key;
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

	internal static void ResetStatics()
	{
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = null;
		mLanguage = null;
	}
}
