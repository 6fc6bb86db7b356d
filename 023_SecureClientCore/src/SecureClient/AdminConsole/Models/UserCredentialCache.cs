/*
 * Holds a user name, password and suffix, and can swap them for a single encrypted string and
 * back. Encrypt joins the three values with a delimiter, encrypts the result with the given key,
 * then clears the plain fields. Decrypt reverses this with the same key and restores them. The
 * password is kept as a SecureString and must be released through Dispose or Reset.
 */
using System;
using System.Security;
using SecureClient.AdminConsole.Utility;
using Surpass.Common.Encryption;

namespace SecureClient.AdminConsole.Models
{
    /// <summary>
    /// Because this is a struct, copies share the same SecureString reference, so disposing one
    /// copy disposes the password seen by the others.
    /// </summary>
    public struct UserCredentialCache : IDisposable
    {
        private readonly char _delim;

        private string _encryptedString;
        private string _userName;
        private SecureString _pass;
        private string _suffix;

        public void Dispose()
        {
            if (_pass != null)
            {
                _pass.Dispose();
                _pass = null;
            }
        }

        /// <summary>
        /// Chaining to this() zero-initializes every field before the assignments below; the
        /// delimiter is only set here.
        /// </summary>
        public UserCredentialCache(string userName, SecureString securePassword, string suffix) : this()
        {
            _delim = '\x01f';
            _encryptedString = string.Empty;
            _pass = securePassword;
            _suffix = suffix;
            _userName = userName;
        }

        public string UserName => _userName;

        public SecureString Password => _pass;

        public string Suffix => _suffix;

        /// <summary>
        /// Reset runs after the plain text is built, so afterwards only the encrypted string is
        /// held and UserName, Password and Suffix are null until Decrypt is called.
        /// </summary>
        public void Encrypt(string key)
        {
            var unencryptedString = UserName + _delim + SecureStringHelper.ToPlainString(Password) + _delim + Suffix;
            Reset();
            _encryptedString = AdvancedEncryption.Encrypt(unencryptedString, key, string.Empty);
        }

        /// <summary>
        /// Needs an earlier Encrypt with the same key; if the decrypted text splits into fewer than
        /// three parts, the fields stay as they were, and parts past the third are ignored.
        /// </summary>
        public void Decrypt(string key)
        {
            var unencryptedString = AdvancedEncryption.Decrypt(_encryptedString, key);
            var string_array = unencryptedString.Split(_delim);

            if (string_array.Length < 3)
            {
                return;
            }

            // Releases the current password before it is replaced.
            if (_pass != null)
            {
                _pass.Dispose();
            }

            _userName = string_array[0];
            _pass = SecureStringHelper.ToSecureString(string_array[1]);
            _suffix = string_array[2];
        }

        public void Reset()
        {
            if (_pass != null)
            {
                _pass.Dispose();
                _pass = null;
            }

            _suffix = null;
            _userName = null;
        }
    }
}
