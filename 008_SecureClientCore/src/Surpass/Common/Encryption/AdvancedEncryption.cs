using LazyCache;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace Surpass.Common.Encryption
{
    /// <summary>
    /// Password-based AES encryption. Every output starts with the 16-byte IV and then the 16-byte
    /// salt, followed by the ciphertext. Decrypt reads them back in that order, so both sides must
    /// keep the same layout.
    /// </summary>
    public static class AdvancedEncryption
    {
        #region Fields
        /// <summary>
        /// Derived keys are cached for the whole process, so repeated calls skip the key
        /// derivation. The cache is shared by all callers.
        /// </summary>
        private static readonly CachingService CacheService = new CachingService();
        /// <summary>
        /// Within this window, Encrypt calls with the same password and cacheKey reuse one salt and
        /// key.
        /// </summary>
        private static readonly TimeSpan CacheExpiration = TimeSpan.FromHours(3);

        /// <summary>
        /// This is the AES block size in bytes and must match the IV that AesManaged generates.
        /// </summary>
        private const int IVLength = 16;
        /// <summary>
        /// 32 bytes gives an AES-256 key.
        /// </summary>
        private const int KeyLength = 32;
        /// <summary>
        /// The salt is written right after the IV, and Decrypt reads exactly this many bytes.
        /// </summary>
        private const int SaltLength = 16;
        #endregion Fields

        /// <summary>
        /// Attempts to encrypt a stream
        /// </summary>
        /// <param name="streamIn">Stream we want to encrypt</param>
        /// <param name="streamOut">Stream we want to write to</param>
        /// <param name="password">Password to use to encrypt the stream</param>
        /// <param name="examSessionId">Exam session id</param>
        public static void Encrypt(Stream streamIn, Stream streamOut, string password, int examSessionId)
        {
            // Invariant culture keeps the cache key text the same whatever the current culture is.
            Encrypt(streamIn, streamOut, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attempts to encrypt a stream
        /// </summary>
        /// <param name="streamIn">Stream we want to encrypt</param>
        /// <param name="streamOut">Stream we want to write to</param>
        /// <param name="password">Password to use to encrypt the stream</param>
        /// <param name="cacheKey">Qualifier to ensure that decrypt works once program has restarted</param>
        public static void Encrypt(Stream streamIn, Stream streamOut, string password, string cacheKey)
        {
            #region Sanity Checks
            if (streamIn == null)
            {
                throw new ArgumentNullException("streamIn");
            }

            if (streamOut == null)
            {
                throw new ArgumentNullException("streamOut");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            #endregion Sanity Checks

            // Get the encryption information
            var encryptionInfo = CacheService.GetOrAdd($"{password}_{cacheKey}", () => GetEncryptionInfo(password), CacheExpiration);

            // The cached entry holds the salt that is written below, so the key always matches the
            // header Decrypt will read.
            using (AesManaged aes = new AesManaged())
            {
                // Set the AES key
                aes.Key = encryptionInfo.Key;

                // We do not set the IV property because for every encryption operation a new IV
                // is automatically generated and the IV is accessible with the IV property.

                //write the IV to the beginning of the stream
                streamOut.Write(aes.IV, 0, aes.IV.Length);

                // The salt must follow the IV, because Decrypt reads the IV first.
                streamOut.Write(encryptionInfo.Salt, 0, encryptionInfo.Salt.Length);

                // The CryptoStream pulls plaintext from the current position of streamIn. With the
                // default padding, the output is the 32-byte header plus whole 16-byte blocks: 5
                // bytes give 16+16+16 = 48, and empty input also gives 48. Disposing the
                // CryptoStream closes streamIn as well.
                using (CryptoStream csEncrypt = new CryptoStream(streamIn, aes.CreateEncryptor(), CryptoStreamMode.Read))
                {
                    //start copying
                    csEncrypt.CopyTo(streamOut);
                }
            }
        }

        /// <summary>
        /// Attempts to encrypt a byte array
        /// </summary>
        /// <param name="byteArrayToEncrypt">Byte Array we want to encrypt</param>
        /// <param name="password">Password to use to encrypt the byte array</param>
        /// <param name="examSessionId">Exam session id for the current user</param>
        /// <returns>Our encrypted bytes</returns>
        public static byte[] Encrypt(byte[] byteArrayToEncrypt, string password, int examSessionId)
        {
            // Invariant culture keeps the cache key text the same whatever the current culture is.
            return Encrypt(byteArrayToEncrypt, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attempts to encrypt a byte array
        /// </summary>
        /// <param name="byteArrayToEncrypt">Byte Array we want to encrypt</param>
        /// <param name="password">Password to use to encrypt the byte array</param>
        /// <param name="cacheKey">Optional parameter to ensure that decrypt works once program has restarted</param>
        /// <returns>Our encrypted bytes</returns>
        public static byte[] Encrypt(byte[] byteArrayToEncrypt, string password, string cacheKey)
        {
            #region Sanity Checks
            // The password and cacheKey checks are left to the stream overload.
            if (byteArrayToEncrypt == null)
            {
                throw new ArgumentNullException("byteArrayToEncrypt");
            }
            #endregion Sanity Checks

            // This is a read-only wrapper, so the caller's array is not modified.
            using (var streamIn = new MemoryStream(byteArrayToEncrypt, false))
            using (var streamOut = new MemoryStream())
            {
                Encrypt(streamIn, streamOut, password, cacheKey);
                // ToArray returns all written bytes whatever the stream position is.
                return streamOut.ToArray();
            }
        }

        /// <summary>
        /// Attempts to encrypt a file
        /// </summary>
        /// <param name="fileIn">File we want to encrypt</param>
        /// <param name="fileOut">File we want to write to</param>
        /// <param name="password">Password to use to encrypt the input file</param>
        /// <param name="examSessionId">Exam session id for current user</param>
        public static void Encrypt(string fileIn, string fileOut, string password, int examSessionId)
        {
            Encrypt(fileIn, fileOut, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attempts to encrypt a file
        /// </summary>
        /// <param name="fileIn">File we want to encrypt</param>
        /// <param name="fileOut">File we want to write to</param>
        /// <param name="password">Password to use to encrypt the input file</param>
        /// <param name="cacheKey">Optional parameter to ensure that decrypt works once program has restarted</param>
        public static void Encrypt(string fileIn, string fileOut, string password, string cacheKey)
        {
            #region Sanity Checks
            if (fileIn == null)
            {
                throw new ArgumentNullException("fileIn");
            }

            if (fileOut == null)
            {
                throw new ArgumentNullException("fileOut");
            }
            #endregion Sanity Checks

            // fileIn and fileOut must be different paths. File.Create truncates the target, and
            // opening a file for writing while it is open for reading throws.
            using (var streamIn = File.OpenRead(fileIn))
            using (var streamOut = File.Create(fileOut))
            {
                Encrypt(streamIn, streamOut, password, cacheKey);
            }
        }

        /// <summary>
        /// Attempts to encrypt a string
        /// </summary>
        /// <param name="stringToEncrypt">String we want to encrypt</param>
        /// <param name="password">Password to use to encrypt the input string</param>
        /// <param name="examSessionId">Exam session id for current user</param>
        /// <returns>Our encrypted string</returns>
        public static string Encrypt(string stringToEncrypt, string password, int examSessionId)
        {
            return Encrypt(stringToEncrypt, password, examSessionId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attempts to encrypt a string
        /// </summary>
        /// <param name="stringToEncrypt">String we want to encrypt</param>
        /// <param name="password">Password to use to encrypt the input string</param>
        /// <param name="cacheKey">Optional parameter to ensure that decrypt works once program has restarted</param>
        /// <returns>Our encrypted string</returns>
        public static string Encrypt(string stringToEncrypt, string password, string cacheKey)
        {
            #region Sanity Checks
            if (stringToEncrypt == null)
            {
                throw new ArgumentNullException("stringToEncrypt");
            }
            #endregion Sanity Checks

            // The UTF-8 encoding here must match the UTF-8 decoding in Decrypt(string, string).
            using (var streamIn = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(stringToEncrypt), writable: false))
            using (var streamOut = new MemoryStream())
            {
                Encrypt(streamIn, streamOut, password, cacheKey);
                // This is Base64 of the header plus ciphertext, so 48 bytes become 64 characters.
                return Convert.ToBase64String(streamOut.ToArray());
            }
        }

        /// <summary>
        /// Attempts to decrypt a stream
        /// </summary>
        /// <param name="streamIn">Stream we want to decrypt</param>
        /// <param name="streamOut">Stream we want to write to</param>
        /// <param name="password">Password to use to decrypt the stream</param>
        public static void Decrypt(Stream streamIn, Stream streamOut, string password)
        {
            #region Sanity Checks
            if (streamIn == null)
            {
                throw new ArgumentNullException("streamIn");
            }

            if (streamOut == null)
            {
                throw new ArgumentNullException("streamOut");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            #endregion Sanity Checks

            // The header must be read before the CryptoStream is created, since the decryptor
            // reads ciphertext from the current position.
            byte[] iv = new byte[IVLength];
            streamIn.Read(iv, 0, iv.Length);

            var salt = new byte[SaltLength];
            streamIn.Read(salt, 0, salt.Length);

            // Get the encryption information
            var encryptionInfo = CacheService.GetOrAdd($"{password}_{Convert.ToBase64String(salt)}", () => GetEncryptionInfo(password, salt), CacheExpiration);

            // The key is looked up by the salt taken from the header, so data written in an
            // earlier run decrypts with the password alone, with no cacheKey.
            using (AesManaged aes = new AesManaged())
            {
                // The IV comes from the header, and the key alone cannot decrypt the first block.
                aes.IV = iv;
                aes.Key = encryptionInfo.Key;

                // A wrong password or corrupt data usually shows up as a CryptographicException
                // about padding when the final block is read.
                using (CryptoStream csDecrypt = new CryptoStream(streamIn, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    csDecrypt.CopyTo(streamOut);
                }
            }
        }

        /// <summary>
        /// Attempts to decrypt a byte array
        /// </summary>
        /// <param name="byteArrayToDecrypt">Byte Array we want to decrypt</param>
        /// <param name="password">Password to use to decrypt the byte array</param>
        /// <returns>Our decrypted bytes</returns>
        public static byte[] Decrypt(byte[] byteArrayToDecrypt, string password)
        {
            #region Sanity Checks
            if (byteArrayToDecrypt == null)
            {
                throw new ArgumentNullException("byteArrayToDecrypt");
            }
            #endregion Sanity Checks

            using (var streamIn = new MemoryStream(byteArrayToDecrypt, false))
            using (var streamOut = new MemoryStream())
            {
                Decrypt(streamIn, streamOut, password);
                return streamOut.ToArray();
            }
        }

        /// <summary>
        /// Attempts to decrypt a file
        /// </summary>
        /// <param name="fileIn">File we want to decrypt</param>
        /// <param name="fileOut">File we want to write to</param>
        /// <param name="password">Password to use to decrypt the input file</param>
        public static void Decrypt(string fileIn, string fileOut, string password)
        {
            #region Sanity Checks
            if (fileIn == null)
            {
                throw new ArgumentNullException("fileIn");
            }

            if (fileOut == null)
            {
                throw new ArgumentNullException("fileOut");
            }
            #endregion Sanity Checks

            // fileIn and fileOut must be different paths. File.Create truncates the target, and
            // opening a file for writing while it is open for reading throws.
            using (var streamIn = File.OpenRead(fileIn))
            using (var streamOut = File.Create(fileOut))
            {
                Decrypt(streamIn, streamOut, password);
            }
        }

        /// <summary>
        /// Attempts to decrypt a string
        /// </summary>
        /// <param name="stringToDecrypt">String we want to decrypt</param>
        /// <param name="password">Password to use to decrypt the input string</param>
        /// <returns>Our decrypted string</returns>
        public static string Decrypt(string stringToDecrypt, string password)
        {
            #region Sanity Checks
            if (stringToDecrypt == null)
            {
                throw new ArgumentNullException("stringToDecrypt");
            }
            #endregion Sanity Checks

            // This expects Base64 as produced by Encrypt(string, ...); any other text throws
            // FormatException.
            using (var streamIn = new MemoryStream(Convert.FromBase64String(stringToDecrypt), writable: false))
            using (var streamOut = new MemoryStream())
            {
                Decrypt(streamIn, streamOut, password);
                // UTF-8 is used to match the encoding in Encrypt(string, ...).
                return System.Text.Encoding.UTF8.GetString(streamOut.ToArray());
            }
        }

        /// <summary>
        /// Gets the encryption information using a new salt
        /// </summary>
        private static EncryptionInfo GetEncryptionInfo(string password)
        {
            // This constructor creates a random salt of SaltLength bytes and uses the library's
            // default iteration count and hash. The derivation in the salted overload must keep
            // the same defaults.
            var encryptionInfo = new EncryptionInfo();

            // Generate a 128-bit salt using a secure PRNG
            using (var rdb = new Rfc2898DeriveBytes(password, SaltLength))
            {
                // The salt is taken from rdb so that Encrypt can write it into the header.
                encryptionInfo.Salt = rdb.Salt;
                encryptionInfo.Key = rdb.GetBytes(KeyLength);
            }

            return encryptionInfo;
        }

        /// <summary>
        /// Gets the encryption information using a salt
        /// </summary>
        private static EncryptionInfo GetEncryptionInfo(string password, byte[] salt)
        {
            var encryptionInfo = new EncryptionInfo();

            // This is the same derivation using the salt from the header, which gives back the key
            // Encrypt used.
            using (var rdb = new Rfc2898DeriveBytes(password, salt))
            {
                encryptionInfo.Salt = rdb.Salt;
                encryptionInfo.Key = rdb.GetBytes(KeyLength);
            }

            return encryptionInfo;
        }
    }
}
