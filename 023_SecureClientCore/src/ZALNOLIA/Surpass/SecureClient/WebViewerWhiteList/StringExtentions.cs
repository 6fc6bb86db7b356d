/*
 * String extension methods that encrypt text to Base64 and decrypt it back, using Rijndael in CBC
 * mode. The key comes from the pass phrase through PasswordDeriveBytes, and a fixed initialization
 * vector is used. Decrypt reverses Encrypt only when given the same pass phrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public static class StringExtentions
    {

        /// <summary>
        /// Its 16 characters give 16 bytes, the IV length required by RijndaelManaged's default
        /// 128-bit block. Encrypt encodes it as UTF-8 and Decrypt as ASCII, which yield identical
        /// bytes for these characters.
        /// </summary>
        private const string InitVector = "pemgail9uzpgzl88";

        /// <summary>
        /// In bits; Keysize / 8 = 32 bytes are drawn from the derived key, giving a 256-bit
        /// Rijndael key.
        /// </summary>
        private const int Keysize = 256;



        public static string Encrypt(this string plainText, string passPhrase)

        {

            string outStr;

            var initVectorBytes = Encoding.UTF8.GetBytes(InitVector);

            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // A null salt makes the derived key depend only on the pass phrase, so Decrypt can
            // regenerate the same key independently.
            var password = new PasswordDeriveBytes(passPhrase, null);
            try
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;

                    var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

                            // Writes the final padded block into memoryStream. Reading the array
                            // before this call would drop the last block.
                            cryptoStream.FlushFinalBlock();

                            // Read inside the CryptoStream's using block, after the flush, so the
                            // result holds the complete ciphertext.
                            outStr = Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
            finally
            {
                if (password != null)
                    password.Dispose();
            }    

            return outStr;

        }



        /// <summary>
        /// Reverses Encrypt. Convert.FromBase64String throws FormatException on text that is not
        /// valid Base64, and a different pass phrase yields a different key.
        /// </summary>
        public static string Decrypt(this string cipherText, string passPhrase)

        {

            string outStr;

            int decryptedByteCount;



            var initVectorBytes = Encoding.ASCII.GetBytes(InitVector);

            var cipherTextBytes = Convert.FromBase64String(cipherText);

            var password = new PasswordDeriveBytes(passPhrase, null);
            try
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;

                    var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding only adds bytes, so the ciphertext length is an upper bound
                            // for the plaintext size.
                            var plainTextBytes = new byte[cipherTextBytes.Length];

                            // The returned count, not the buffer length, limits the UTF-8 decoding
                            // below, so unused buffer bytes are not turned into characters.
                            decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                            outStr = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
            finally
            {
                if (password != null)
                    password.Dispose();
            }
            return outStr;
        }
    }
}
