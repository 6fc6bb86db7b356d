/*
 * Generates or restores keys as SecureString values. The parameterless GenerateKey is marked
 * obsolete, so calling it raises a compiler warning.
 */
using System;
using System.Security;

namespace SecureClientCore.Utility
{
    public interface IAdvancedEncryptionKeyProvider
    {
        [Obsolete("Required for Flash Delivery")]
        SecureString GenerateKey();
        SecureString GenerateKey(SecureString localEncryptionKey);
        SecureString RestoreKey(SecureString localEncryptionKey);
    }
}
