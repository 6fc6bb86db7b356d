/*
 * Stores passwords as salted PBKDF2 hashes: a random 16-byte salt and a 20-byte derived key are
 * packed into 36 bytes and Base64-encoded. Verification reads the salt back from the first 16
 * bytes, re-derives with the same iteration count, and compares the remaining 20 bytes.
 */
using System;
using System.Security.Cryptography;

namespace Surpass.Common.Hashing
{
    public class Rfc2898DeriveBytesHashGenerator : IPasswordHashGenerator
    {
        /// <summary>
        /// The count is not stored in the hash, so changing it makes every existing hash fail
        /// verification.
        /// </summary>
        public const int IterationsCount = 10000;

        public string GeneratePasswordHash(string passwordToHash)
        {
            byte[] saltBytes;
            using (var provider = new RNGCryptoServiceProvider())
                provider.GetBytes(saltBytes = new byte[16]);

            var hashedBytes = CreateBytesHashUsingSalt(passwordToHash, saltBytes);
            // Layout is bytes 0–15 salt and 16–35 derived key, which Base64 encodes as 48
            // characters.
            var hashedPasswordBytes = new byte[36];

            Array.Copy(saltBytes, 0, hashedPasswordBytes, 0, 16);
            Array.Copy(hashedBytes, 0, hashedPasswordBytes, 16, 20);

            return Convert.ToBase64String(hashedPasswordBytes);
        }

        public bool VerifyPassword(string passwordToHash, string hashToCompare)
        {
            var hashBytes = Convert.FromBase64String(hashToCompare);
            var saltBytes = new byte[16];

            Array.Copy(hashBytes, 0, saltBytes, 0, 16);
            var hashedBytes = CreateBytesHashUsingSalt(passwordToHash, saltBytes);

            for (var index = 0; index < 20; index++)
                if (hashBytes[index + 16] != hashedBytes[index])
                    return false;

            return true;
        }

        private static byte[] CreateBytesHashUsingSalt(string encStr, byte[] salt)
        {
            byte[] passwordHash = null;
            using (var pbkdf2 = new Rfc2898DeriveBytes(encStr, salt, IterationsCount))
                passwordHash = pbkdf2.GetBytes(20);

            return passwordHash;
        }
    }
}
