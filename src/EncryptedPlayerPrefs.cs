/*
 * Saves serialized objects in Storage, encrypting both key and value with AesEncryptor. SavePrefix
 * is prepended to every key, and SystemInfo.deviceUniqueIdentifier is passed as the second
 * argument. A write serializes to bytes, Base64-encodes them, encrypts the text and saves
 * immediately; a read reverses those steps. Read failures are logged and return the caller's
 * default. Write failures are logged and not passed on.
 */
using System;
using System.IO;
using FatalFight;
using UnityEngine;
using System.Collections.Generic;
using UniversalLib;

public static class EncryptedPlayerPrefs {
    private static string _savePrefix;

    public static string SavePrefix
    {
        get
        {
            // Cached on first use. Prefixing keys with the ServerType keeps data from builds with
            // different server types under different keys.
            if (_savePrefix == null)
            {
                _savePrefix = BuildSettings.AppVersionProfile.Profile.ServerType.ToString();
            }

            return _savePrefix;
        }
    }

    private static string Salt
    {
        get
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    public static void SetObject<T>(string key, T value)
    {
        SerializeEncryptedPlayerPrefs(key, value);
    }

    public static T GetObject<T>(string key)
    {
        T obj = DeserializeEncryptedPlayerPrefs<T>(key, default(T));
        return obj;
    }
    public static T GetObject<T>(string key, T defaultValue)
    {
        T obj = DeserializeEncryptedPlayerPrefs(key, defaultValue);
        return obj;
    }

    public static List<T> GetOrCreateList<T>(string key)
    {
        // Covers both a missing key and a stored value that decodes to null, since a failed read
        // also returns default.
        List<T> list = HasKey(key) ? GetObject<List<T>>(key) : new List<T>();
        if (list == null)
        {
            list = new List<T>();
        }
        return list;
    }

    public static bool HasKey(string key)
    {
        // Keys are encrypted the same way as on write, so a lookup matches only if Encrypt gives
        // the same output for the same prefix, key and device identifier.
        bool hasKey = Storage.HasKey(AesEncryptor.Encrypt(SavePrefix + key, Salt));
        return hasKey;
    }

    public static void DeleteKey(string key)
    {
        Storage.DeleteKey(AesEncryptor.Encrypt(SavePrefix + key, Salt));
        Storage.Save();
    }

    private static T DeserializeEncryptedPlayerPrefs<T>(string key, T defaultValue)
    {
        try
        {
            string encryptedKey = AesEncryptor.Encrypt(SavePrefix + key, Salt);

            if (!Storage.HasKey(encryptedKey))
            {
                return defaultValue;
            }
            string value = Storage.GetString(encryptedKey);
            string unencryptedValue = AesEncryptor.Decrypt(value, Salt);
            // The decrypted text must be Base64 of the serializer's bytes. Malformed data throws
            // here and lands in the catch.
            byte[] bytes = Convert.FromBase64String(unencryptedValue);
            T obj = Serializer.DeserializeBytes<T>(bytes);
            return obj;
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("DeserializeEncryptedPlayerPrefs: error ", e));
            return defaultValue;
        }
    }

    private static void SerializeEncryptedPlayerPrefs<T>(string key, T obj)
    {
        try
        {
            key = AesEncryptor.Encrypt(SavePrefix + key, Salt);
            byte[] bytes = Serializer.SerializeToBytes(obj);
            string saveString = Convert.ToBase64String(bytes);
            string value = AesEncryptor.Encrypt(saveString, Salt);
            // Save after every write and delete flushes each change immediately.
            Storage.SetString(key, value);
            Storage.Save();
        }
        catch (IOException e)
        {
            // An IOException is treated as running out of space and shown in a popup. Other errors
            // are only logged, so the caller never learns that a write failed.
            ZentaRia.Utility.DialogUtility.ShowErrorPopup("no_free_space");
            Debug.LogException(new Exception("SerializeEncryptedPlayerPrefs: no free space ", e));
        }
        catch (Exception e)
        {
            Debug.LogException(new Exception("SerializeEncryptedPlayerPrefs: error ", e));
        }
    }

    /// <summary>
    /// Not limited to keys carrying SavePrefix.
    /// </summary>
    public static void DeleteAll()
    {
        Storage.DeleteAll();
    }
}
