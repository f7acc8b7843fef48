using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace UniversalLib
{
    /// <summary>
    /// AES-256 (CBC, PKCS7) under a key and IV derived from a key string. The same text and key
    /// always give the same result, so an encrypted name can be looked up again.
    /// </summary>
    public static class AesEncryptor
    {
        private const int Iterations = 1000;
        private const int KeySize = 32;
        private const int IvSize = 16;
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("UniversalLib.AesEncryptor");

        private static readonly ConcurrentDictionary<string, byte[]> DerivedKeys = new ConcurrentDictionary<string, byte[]>();

        public static string Encrypt(string text, string key)
        {
            return Convert.ToBase64String(EncryptBytesCS(Encoding.UTF8.GetBytes(text), key));
        }

        public static string Decrypt(string text, string key)
        {
            return Encoding.UTF8.GetString(DecryptBytesCS(Convert.FromBase64String(text), key));
        }

        public static byte[] EncryptBytesCS(byte[] data, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                return aes.EncryptCbc(data, aes.IV, PaddingMode.PKCS7);
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not encrypted under this key.
        /// </summary>
        public static byte[] DecryptBytesCS(byte[] data, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                return aes.DecryptCbc(data, aes.IV, PaddingMode.PKCS7);
            }
        }

        private static Aes CreateAes(string key)
        {
            byte[] derived = DerivedKeys.GetOrAdd(key ?? string.Empty,
                k => Rfc2898DeriveBytes.Pbkdf2(k, Salt, Iterations, HashAlgorithmName.SHA256, KeySize + IvSize));

            Aes aes = Aes.Create();
            aes.Key = derived.AsSpan(0, KeySize).ToArray();
            aes.IV = derived.AsSpan(KeySize, IvSize).ToArray();
            return aes;
        }
    }
}
