using System.Security.Cryptography;
using System.Text;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Responsible for generating the encryption key.
    /// </summary>
    public static class EncryptionKeyHelper
    {
        /// <summary>
        /// Generates an encryption key from 32 random bytes
        /// </summary>
        /// <returns>string</returns>
        public static string GenerateAdvancedEncryptionKey()
        {
            // 32 random bytes encode to 44 Base64 characters, ending with one '=' pad, because 32
            // bytes form 11 groups of 4 characters.
            byte[] keyBytes = new byte[32];

            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(keyBytes);
            }

            return System.Convert.ToBase64String(keyBytes);
        }
    }
}
