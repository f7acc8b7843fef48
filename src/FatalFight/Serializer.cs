/*
 * Always writes JSON, and reads by trying the JSON serializer first and then the binary one. Null
 * or empty input, or input that neither can read, returns default(T), and only the JSON exception
 * is logged.
 */
using System;
using UniversalLib;
using UnityEngine;

namespace FatalFight
{
    public static class Serializer
    {
        private static ISerializer _jsonSerializer = new JsonSerializer();
        private static ISerializer _binarySerializer = new BinarySerializer();

        public static T DeserializeBytes<T>(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return default(T);
            }

            Exception jsonException;
            try
            {
                return _jsonSerializer.DeserializeBytes<T>(data);
            }
            catch (Exception e)
            {
                jsonException = e;
            }

            try
            {
                return _binarySerializer.DeserializeBytes<T>(data);
            }
            catch (Exception) { }

            // The first byte, shown as a char, hints at which format the data was in.
            Debug.LogError("Exception in Serializer.DeserializeBytes(). First char = " + (char)data[0] + ". Exception: " + jsonException);

            return default(T);
        }

        public static byte[] SerializeToBytes<T>(T obj)
        {
            return _jsonSerializer.SerializeToBytes(obj);
        }
    }
}
