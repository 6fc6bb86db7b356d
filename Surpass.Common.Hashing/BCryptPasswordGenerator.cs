/*
 * Hashes and verifies passwords with BCrypt.Net's enhanced mode, which pre-hashes input with
 * SHA-384; verification must pass the same hash type.
 */
using BCrypt.Net;

namespace Surpass.Common.Hashing
{
    public class BCryptPasswordGenerator : IPasswordHashGenerator
    {
        private const HashType globalHashType = HashType.SHA384;
        /// <summary>
        /// bcrypt cost exponent: 11 means 2^11 key-expansion rounds.
        /// </summary>
        private const int WorkFactor = 11;

        public string GeneratePasswordHash(string passwordToHash)
        {
            return BCrypt.Net.BCrypt.EnhancedHashPassword(passwordToHash, globalHashType, WorkFactor);
        }

        public bool VerifyPassword(string passwordToHash, string hashToCompare)
        {
            return BCrypt.Net.BCrypt.EnhancedVerify(passwordToHash, hashToCompare, globalHashType);
        }
    }
}
