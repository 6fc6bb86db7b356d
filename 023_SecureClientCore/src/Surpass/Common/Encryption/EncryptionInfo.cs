/*
 * Pairs a PBKDF2-derived key with the salt used to derive it.
 */
namespace Surpass.Common.Encryption
{
    internal class EncryptionInfo
    {
        public byte[] Key { get; set; }

        public byte[] Salt { get; set; }
    }
}
