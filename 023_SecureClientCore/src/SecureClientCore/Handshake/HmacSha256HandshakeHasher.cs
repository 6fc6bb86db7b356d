/*
 * Turns a server challenge into a handshake response: the Base64 HMAC-SHA256 of challenge and
 * salt, keyed by the UTF-8 bytes of the hashing key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SecureClientCore.Handshake
{
    public class HmacSha256HandshakeHasher : IHandshakeHasher
    {
        public string ComputeResponse(string challenge, string hashingKey, string salt)
        {
            if (string.IsNullOrEmpty(challenge)) throw new ArgumentNullException(nameof(challenge));
            if (string.IsNullOrEmpty(hashingKey)) throw new ArgumentNullException(nameof(hashingKey));
            if (string.IsNullOrEmpty(salt)) throw new ArgumentNullException(nameof(salt));

            try
            {
                byte[] key = Encoding.UTF8.GetBytes(hashingKey);
                // The literal "$$" separator must match the verifier, so challenge "abc" with salt
                // "x1" hashes "abc$$x1".
                string combinedMessage = $"{challenge}$${salt}";
                byte[] messageBytes = Encoding.UTF8.GetBytes(combinedMessage);

                using (var hmac = new HMACSHA256(key))
                {
                    byte[] hash = hmac.ComputeHash(messageBytes);
                    return Convert.ToBase64String(hash);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rewrapped, and the original is kept as the inner exception.
                throw new InvalidOperationException("HMACSHA256 computation failed.", ex);
            }
        }
    }
}
