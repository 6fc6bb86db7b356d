/*
 * Computes a handshake response by keying HMAC-SHA512 with the UTF-8 bytes of the hashing key and
 * hashing the UTF-8 text "challenge:salt". The 64-byte digest comes back as an 88-character Base64
 * string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SecureClientCore.Handshake
{
    public class HmacSha512HandshakeHasher : IHandshakeHasher
    {
        public string ComputeResponse(string challenge, string hashingKey, string salt)
        {
            // All three inputs must be non-empty; an empty string throws ArgumentNullException
            // just as null does.
            if (string.IsNullOrEmpty(challenge))
                throw new ArgumentNullException(nameof(challenge));

            if (string.IsNullOrEmpty(hashingKey))
                throw new ArgumentNullException(nameof(hashingKey));

            if (string.IsNullOrEmpty(salt))
                throw new ArgumentNullException(nameof(salt));

            try
            {
                var hashingKeyBytes = Encoding.UTF8.GetBytes(hashingKey);

                // The other side must build the same joined text, e.g. challenge "abc" and salt
                // "xyz" hash the text "abc:xyz".
                var combined = $"{challenge}:{salt}";
                var challengeBytes = Encoding.UTF8.GetBytes(combined);

                using (HMACSHA512 hmacsha512 = new HMACSHA512(hashingKeyBytes))
                {
                    return Convert.ToBase64String(hmacsha512.ComputeHash(challengeBytes));
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try is rewrapped, with the original kept as the inner
                // exception.
                throw new InvalidOperationException("Failed to Compute Hmac SHA512 Hash", ex);
            }
        }
    }
}
