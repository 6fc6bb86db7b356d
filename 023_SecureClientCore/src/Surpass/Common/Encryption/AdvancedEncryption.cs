using System;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;

using LazyCache;

namespace Surpass.Common.Encryption
{

    /// <summary> Easily use AdvancedEncryptionStandard (AES) with a single static class. </summary>
    public static class AdvancedEncryption
    {

        /// <summary> Length of initialisation vector in bytes </summary>
        const int IVLength = 16;
        /// <summary> Length of encryption key in bytes </summary>
        const int KeyLength = 32;
        /// <summary> Length of salt for password </summary>
        const int SaltLength = 16;
        /// <summary> Set the cache item expiration timespan </summary>
        static readonly TimeSpan CacheExpiration = TimeSpan.FromHours(3);
        /// <summary>
        /// Shared by every call in the process; it holds derived keys under cache keys that include
        /// the password text.
        /// </summary>
        static readonly CachingService CacheService = new CachingService();

        #region Encrypt/decrypt using streams.


        /// <summary> Encrypt stream </summary>
        /// <param name="streamIn"> Input stream </param>
        /// <param name="streamOut"> Output stream </param>
        /// <param name="password"> Password to use for encryption </param>
        /// <param name="examSessionId"> The ExamSessionID to be used as a cache key.</param>
        /// <remarks> Closes the input stream after use.</remarks>
        public static void Encrypt(Stream streamIn, Stream streamOut, string password, int examSessionId) => Encrypt(streamIn, streamOut, password, examSessionId.ToString(CultureInfo.InvariantCulture));

        /// <summary> Encrypt stream </summary>
        /// <param name="streamIn"> Input stream </param>
        /// <param name="streamOut"> Output stream </param>
        /// <param name="password"> Password to use for encryption </param>
        /// <param name="cacheKey"> The cacheKey to be used as a cache key.</param>
        /// <remarks> Closes the input stream after use.</remarks>
        public static void Encrypt(Stream streamIn, Stream streamOut, string password, string cacheKey)
        {
            if (streamIn == null)
                throw new ArgumentNullException("streamIn");
            if (streamOut == null)
                throw new ArgumentNullException("streamOut");
            if (password == null)
                throw new ArgumentNullException("password");

            // The cache key joins the password and cacheKey, so calls with the same pair reuse one
            // salt and derived key and skip PBKDF2 while the entry lives. A different cacheKey
            // derives a new key with a fresh random salt.
            EncryptionInfo l = CacheService.GetOrAdd(password + "||" + cacheKey, () => EncryptionLookup(password), CacheExpiration);

            // Create instance of Aes for symetric encryption of the data.
            using (AesManaged aes = new AesManaged())
            {
                // Only the key is set. The IV is the one AesManaged generated for this instance,
                // so it differs on each call even when the salt and key come from the cache.
                aes.Key = l.Key;

                // Now we need to prepend the encrypted data with:
                // 1. the salt we used,
                // 2. the initialisation vector.

                streamOut.Write(l.Salt, 0, l.Salt.Length);
                // Output layout is 16 salt bytes, then 16 IV bytes, then the ciphertext, and
                // Decrypt reads them back in that order. With the default PKCS7 padding a 5-byte
                // input gives 16 + 16 + 16 = 48 bytes, and a 16-byte input gives 16 + 16 + 32 =
                // 64.
                streamOut.Write(aes.IV, 0, aes.IV.Length);

                // The encryptor pulls from streamIn. Disposing the CryptoStream also disposes
                // streamIn, which is why the input is closed afterwards, while streamOut stays
                // open for the caller.
                using (CryptoStream csEncrypt = new CryptoStream(streamIn, aes.CreateEncryptor(), CryptoStreamMode.Read))
                {
                    // Now copy the file contents into the cryptostream.
                    csEncrypt.CopyTo(streamOut);
                };
            }
        }


        /// <summary> Encrypt byte array </summary>
        /// <param name="byteArrayToEncrypt"> A byte[] containing the data to encrypt </param>
        /// <param name="password"> Password used to encrypt </param>
        /// <param name="examSessionId"> The ExamSessionID to be used as a cache key.</param>                          
        /// <returns> Encrypted data. </returns>
        public static byte[] Encrypt(byte[] byteArrayToEncrypt, string password, int examSessionId)
        {
            // Invariant culture keeps the cache key text the same whatever the machine's locale.
            return Encrypt(byteArrayToEncrypt, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary> Encrypt byte array </summary>
        /// <param name="byteArrayToEncrypt"> A byte[] containing the data to encrypt </param>
        /// <param name="password"> Password used to encrypt </param>
        /// <param name="cacheKey"> The cacheKey to be used as a cache key.</param>
        /// <returns> Encrypted data. </returns>
        public static byte[] Encrypt(byte[] byteArrayToEncrypt, string password, string cacheKey)
        {
            if (byteArrayToEncrypt == null)
                throw new ArgumentNullException("byteArrayToEncrypt");

            // Read-only stream over the caller's array, so the array is never modified.
            using (MemoryStream streamIn = new MemoryStream(byteArrayToEncrypt, false))
            {
                using (MemoryStream streamOut = new MemoryStream())
                {
                    Encrypt(streamIn, streamOut, password, cacheKey);
                    return streamOut.ToArray();
                }
            }
        }


        /// <summary> Encrypt file </summary>
        /// <param name="fileIn"> Input filename </param>
        /// <param name="fileOut"> Output filename </param>
        /// <param name="password"> Password used to encrypt </param>
        /// <param name="examSessionId"> The ExamSessionID to be used as a cache key.</param>
        public static void Encrypt(string fileIn, string fileOut, string password, int examSessionId)
        {
            Encrypt(fileIn, fileOut, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary> Encrypt file </summary>
        /// <param name="fileIn"> Input filename </param>
        /// <param name="fileOut"> Output filename </param>
        /// <param name="password"> Password used to encrypt </param>
        /// <param name="cacheKey"> The cacheKey to be used as a cache key.</param>
        public static void Encrypt(string fileIn, string fileOut, string password, string cacheKey)
        {
            if (fileIn == null)
                throw new ArgumentNullException("fileIn");
            if (fileOut == null)
                throw new ArgumentNullException("fileOut");

            using (FileStream streamIn = File.OpenRead(fileIn))
            {
                // File.Create truncates an existing output file. If encryption throws, the partly
                // written file stays behind.
                using (FileStream streamOut = File.Create(fileOut))
                {
                    Encrypt(streamIn, streamOut, password, cacheKey);
                }
            };
        }


        /// <summary> Encrypt string </summary>
        /// <param name="stringToEncrypt"> String to be encrypted </param>
        /// <param name="password"> Password to be used for encryption </param>
        /// <param name="examSessionId"> The ExamSessionID to be used as a cache key.</param>
        /// <returns> Encrypted string as BASE64. </returns>
        public static string Encrypt(string stringToEncrypt, string password, int examSessionId)
        {
            return Encrypt(stringToEncrypt, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary> Encrypt string </summary>
        /// <param name="stringToEncrypt"> String to be encrypted </param>
        /// <param name="password"> Password to be used for encryption </param>
        /// <param name="cacheKey"> The cacheKey to be used as a cache key.</param>
        /// <returns> Encrypted string as BASE64. </returns>
        public static string Encrypt(string stringToEncrypt, string password, string cacheKey)
        {
            if (stringToEncrypt == null)
                throw new ArgumentNullException("stringToEncrypt");

            // UTF-8 here must match the UTF-8 decoding in the string Decrypt overload, or round
            // trips change the text.
            using (MemoryStream streamIn = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(stringToEncrypt), false))
            {
                using (MemoryStream streamOut = new MemoryStream())
                {
                    Encrypt(streamIn, streamOut, password, cacheKey);
                    // Base64 is the form the string Decrypt overload expects.
                    return Convert.ToBase64String(streamOut.ToArray());
                }
            }
        }

        #endregion

        #region Decryption functions

        /// <summary> Decrypt a stream </summary>
        /// <param name="streamIn"> Input stream </param>
        /// <param name="streamOut"> Output Stream </param>
        /// <param name="password"> Password used for decryption </param>
        /// <remarks> Closes the input stream after use. </remarks>
        public static void Decrypt(Stream streamIn, Stream streamOut, string password)
        {
            if (streamIn == null)
                throw new ArgumentNullException("streamIn");
            if (streamOut == null)
                throw new ArgumentNullException("streamOut");
            if (password == null)
                throw new ArgumentNullException("password");

            // First we need to extract the stored salt and initialisation vector,
            // we will need these later to decrypt the rest of the data.
            var initVectorBytes = new byte[IVLength];
            // Both are 16 bytes: the salt length given to Rfc2898DeriveBytes when encrypting, and
            // the AES block size for the IV.
            var salt = new byte[SaltLength];

            EncryptionInfo l;
            using (AesManaged aes = new AesManaged())
            {
                // The salt comes first because Encrypt writes it before the IV.
                streamIn.Read(salt, 0, salt.Length);
                // Keyed by password plus the Base64 salt, so data written under a cached salt
                // decrypts without rerunning PBKDF2 while the entry lives.
                l = CacheService.GetOrAdd(password + "||" + Convert.ToBase64String(salt), () => DecryptionLookup(password, salt), CacheExpiration);

                // The IV follows the salt, and the CryptoStream then reads the ciphertext from the
                // current position to the end.
                streamIn.Read(initVectorBytes, 0, IVLength);

                aes.IV = initVectorBytes;
                aes.Key = l.Key;
                // A wrong password or damaged data usually shows up as a CryptographicException on
                // the final padding block, possibly after some output has already been written to
                // streamOut.
                using (CryptoStream cryptoStream = new CryptoStream(streamIn, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // Copy the decrypted output to the out stream.
                    cryptoStream.CopyTo(streamOut);
                }
            }
        }


        /// <summary> Decrypt a byte array </summary>
        /// <param name="byteArrayToDecrypt"> A byte array containing the encrypted data </param>
        /// <param name="password"> Password used for decryption </param>
        /// <returns> The decrypted data </returns>
        public static byte[] Decrypt(byte[] byteArrayToDecrypt, string password)
        {
            if (byteArrayToDecrypt == null)
                throw new ArgumentNullException("byteArrayToDecrypt");

            using (MemoryStream streamIn = new MemoryStream(byteArrayToDecrypt, false))
            {
                using (MemoryStream streamOut = new MemoryStream())
                {
                    Decrypt(streamIn, streamOut, password);
                    return streamOut.ToArray();
                }
            }
        }


        /// <summary> Decrypt a file </summary>
        /// <param name="fileIn"> Input filename </param>
        /// <param name="fileOut"> Output filename </param>
        /// <param name="password"> Password to decrypt </param>
        public static void Decrypt(string fileIn, string fileOut, string password)
        {
            if (fileIn == null)
                throw new ArgumentNullException("fileIn");
            if (fileOut == null)
                throw new ArgumentNullException("fileOut");

            using (FileStream streamIn = File.OpenRead(fileIn))
            {
                using (FileStream streamOut = File.Create(fileOut))
                {
                    Decrypt(streamIn, streamOut, password);
                }
            };
        }


        /// <summary> Decrypt a string </summary>
        /// <param name="stringToDecrypt"> A BASE64 string containing the encrypted data </param>
        /// <param name="password"> Password to decrypt </param>
        /// <returns> A string of decrypted data </returns>
        public static string Decrypt(string stringToDecrypt, string password)
        {
            if (stringToDecrypt == null)
                throw new ArgumentNullException("stringToDecrypt");

            // Invalid Base64 throws FormatException before any decryption starts.
            using (MemoryStream streamIn = new MemoryStream(Convert.FromBase64String(stringToDecrypt), false))
            {
                using (MemoryStream streamOut = new MemoryStream())
                {
                    Decrypt(streamIn, streamOut, password);
                    return System.Text.Encoding.UTF8.GetString(streamOut.ToArray());
                }
            }
        }
        #endregion

        /// <summary>
        /// Each call makes a random SaltLength-byte salt. The iteration count and hash are the
        /// Rfc2898DeriveBytes defaults, and DecryptionLookup must use the same ones or stored data
        /// no longer decrypts.
        /// </summary>
        private static EncryptionInfo EncryptionLookup(string password)
        {
            EncryptionInfo l = new EncryptionInfo();

            // Use the Password-Based Key Derivation Function 2 to generate the hash from your password
            using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, SaltLength))
            {
                l.Salt = rfc.Salt;
                // 32 bytes selects AES-256.
                l.Key = rfc.GetBytes(KeyLength);
            }

            return l;
        }

        private static EncryptionInfo DecryptionLookup(string password, byte[] salt)
        {
            EncryptionInfo l = new EncryptionInfo();

            using (Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, salt))
            {
                // Matches the salt read from the stream, and it becomes the cached entry's salt.
                l.Salt = rfc.Salt;
                l.Key = rfc.GetBytes(KeyLength);
            }

            return l;
        }

    }
}
