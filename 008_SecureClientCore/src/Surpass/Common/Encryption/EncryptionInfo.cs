/*
 * Pairs a password-derived key with the salt that produced it.
 */
namespace Surpass.Common.Encryption
{
    internal class EncryptionInfo
    {
        #region Properties
        /// <summary>
        /// 32 bytes from Rfc2898DeriveBytes, used as the AES key.
        /// </summary>
        public byte[] Key { get; set; }

        public byte[] Salt { get; set; }
        #endregion Properties
    }
}
