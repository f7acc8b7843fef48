using System;
using System.Security.Cryptography;
using System.Text;

namespace UniversalLib
{
    public static class CryptUtils
    {
        /// <summary>
        /// Checks a store receipt the way Google Play signs it (SHA1withRSA, base64 signature)
        /// against the store's public key (base64 X.509) from the build settings. Without a key
        /// nothing passes.
        /// </summary>
        public static bool IsValidPurchase(string originalJson, string signature)
        {
            if (string.IsNullOrEmpty(originalJson) || string.IsNullOrEmpty(signature))
            {
                return false;
            }

            BuildSettings.AppVersionProfile profile = BuildSettings.AppVersionProfile.Profile;
            string publicKey = profile == null ? null : profile.StorePublicKey;
            if (string.IsNullOrEmpty(publicKey))
            {
                return false;
            }

            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(originalJson), Convert.FromBase64String(signature),
                        HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
