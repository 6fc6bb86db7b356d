using System;

namespace SecureClientCore.Handshake
{
    public static class HandshakeAlgorithmFactory
    {
        /// <summary>
        /// Creates an IHandshakeHasher object based on the given algorithm name.
        /// Supports: "HMAC-SHA256", "HMAC-SHA512"
        /// </summary>
        public static IHandshakeHasher Create(string algorithmName)
        {
            // An empty name is rejected like null, with ArgumentNullException.
            if (string.IsNullOrEmpty(algorithmName))
            {
                throw new ArgumentNullException(nameof(algorithmName));
            }

            // Matching is exact and case-sensitive, so "hmac-sha256" or a name with spaces falls
            // through to the InvalidOperationException.
            if (algorithmName == "HMAC-SHA256")
            {
                return new HmacSha256HandshakeHasher();
            }
            else if (algorithmName == "HMAC-SHA512")
            {
                return new HmacSha512HandshakeHasher();
            }
            else
            {
                // If the algorithm is unknown or unsupported, throw an exception
                throw new InvalidOperationException($"Unsupported handshake hash algorithm: {algorithmName}");
            }
        }
    }
}
