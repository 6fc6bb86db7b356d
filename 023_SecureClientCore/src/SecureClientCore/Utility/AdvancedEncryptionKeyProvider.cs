using System;
using System.Security;
using SecureClientCore.Data;
using Surpass.Common.Encryption;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// The keys stored with items: an item's encryption key is kept protected for this machine (DPAPI, local
    /// machine level) and restored from that form when the item is read.
    /// </summary>
    public class AdvancedEncryptionKeyProvider : IAdvancedEncryptionKeyProvider
    {
        private readonly IData _data;
        private readonly DpApiEncryption _dpApiEncryption = new DpApiEncryption();

        public AdvancedEncryptionKeyProvider(IData data)
        {
            _data = data;
        }

        /// <summary>
        /// A new random key, in its stored (protected) form.
        /// </summary>
        [Obsolete("Required for Flash Delivery")]
        public SecureString GenerateKey()
        {
            return GenerateKey(_dpApiEncryption.ToSecureString(EncryptionKeyHelper.GenerateAdvancedEncryptionKey()));
        }

        /// <summary>
        /// The stored (protected) form of the given key.
        /// </summary>
        public SecureString GenerateKey(SecureString localEncryptionKey)
        {
            if (localEncryptionKey == null)
            {
                throw new ArgumentNullException(nameof(localEncryptionKey));
            }

            return _dpApiEncryption.ToSecureString(
                _dpApiEncryption.EncryptString(localEncryptionKey, ESecurityLevel.LocalMachine));
        }

        /// <summary>
        /// The key a stored (protected) form stands for.
        /// </summary>
        public SecureString RestoreKey(SecureString localEncryptionKey)
        {
            if (localEncryptionKey == null)
            {
                throw new ArgumentNullException(nameof(localEncryptionKey));
            }

            return _dpApiEncryption.DecryptString(_dpApiEncryption.ToInsecureString(localEncryptionKey), ESecurityLevel.LocalMachine);
        }
    }
}
