/*
 * Sends string key-value storage calls straight to Unity's PlayerPrefs, so stored data follows
 * PlayerPrefs persistence, and Save writes pending changes to disk.
 */
using UnityEngine;
using System.Xml.Serialization;

internal static class Storage
{
    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static string GetString(string key)
    {
        // PlayerPrefs returns an empty string when the key is absent.
        return PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string data)
    {
        PlayerPrefs.SetString(key, data);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
