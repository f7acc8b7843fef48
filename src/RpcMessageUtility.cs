/*
 * Converts RpcMessage objects to and from bytes. Serialize serializes, gzip-compresses and
 * AES-encrypts; Deserialize undoes those steps in reverse order. Empty input and cryptographic
 * failures are logged and return null, while other exceptions from decompression or parsing
 * propagate to the caller.
 */
using System.Security.Cryptography;
using FatalFight;
using UniversalLib;
using UniversalLib.Messages;
using UnityEngine;

internal static class RpcMessageUtility
{
    public static RpcMessage Deserialize(byte[] encData)
    {
        if (encData.Length == 0)
        {
            LogError("Trying to deserialize message with zero length");
            return null;
        }

        try
        {
            byte[] compData = AesEncryptor.DecryptBytesCS(encData, "");
            byte[] jsonStr = UniversalLib.Utils.DecompressGzip(compData);
            return Serializer.DeserializeBytes<RpcMessage>(jsonStr);
        }
        catch (CryptographicException ce)
        {
            LogError(ce.ToString());
            return null;
        }
    }


    public static byte[] Serialize(this RpcMessage message)
    {
        byte[] raw = Serializer.SerializeToBytes(message);
        byte[] msEncoded = UniversalLib.Utils.CompressGzip(raw);
        return AesEncryptor.EncryptBytesCS(msEncoded, "ENCRYPTION_KEY_PLACEHOLDER");
    }

    private static void LogError(string error)
    {
        Debug.LogError(error);
    }
}
