/*
 * Returns a new hasher chosen by exact, case-sensitive match of the name against the two HMAC
 * hasher class names. A null or empty name throws ArgumentNullException, and an unknown name
 * throws InvalidOperationException.
 */
using System;

namespace SecureClientCore.Handshake
{
    public static class HandshakeAlgorithmFactory
    {
        public static IHandshakeHasher Create(string algorithmName)
        {
            if (string.IsNullOrEmpty(algorithmName))
                throw new ArgumentNullException(nameof(algorithmName));

            // nameof yields the bare class name, so the caller must pass exactly
            // "HmacSha256HandshakeHasher" or "HmacSha512HandshakeHasher".
            if (algorithmName == nameof(HmacSha256HandshakeHasher))
                return new HmacSha256HandshakeHasher();

            if (algorithmName == nameof(HmacSha512HandshakeHasher))
                return new HmacSha512HandshakeHasher();

            throw new InvalidOperationException($"invalid hashing algorithm name {algorithmName}");
        }
    }
}
