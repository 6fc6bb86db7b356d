/*
 * Holds a user name, a password and a suffix, and can fold them into one encrypted string and
 * back. Encrypt joins the three values with a delimiter character, encrypts the text with the
 * given key and then clears the plain fields through Reset. Decrypt, given the same key, splits
 * the text and restores the fields. The password lives in a SecureString, which Dispose and Reset
 * release.
 */
using System;
using System.Security;
using Surpass.Common.Encryption;
using SecureClient.AdminConsole.Utility;

namespace SecureClient.AdminConsole.Models
{
    /// <summary>
    /// Because this is a struct, a copy keeps its own fields: Encrypt changes only the instance it
    /// is called on. Copies do share the same SecureString reference until one of them replaces or
    /// disposes it.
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

        public UserCredentialCache(string userName, SecureString securePassword, string suffix)
        {
            _delim = '╛';
            _encryptedString = string.Empty;

            _userName = userName;
            _pass = securePassword;
            _suffix = suffix;
        }

        public string UserName => _userName;

        public SecureString Password => _pass;

        public string Suffix => _suffix;

        /// <summary>
        /// The plain text must be built before Reset runs, because Reset nulls every field that
        /// goes into it.
        /// </summary>
        public void Encrypt(string key)
        {
            var plainText = UserName + _delim + SecureStringHelper.ToPlainString(Password) + _delim + Suffix;
            _encryptedString = AdvancedEncryption.Encrypt(plainText, key, string.Empty);
            Reset();
        }

        public void Decrypt(string key)
        {
            var decryptedString = AdvancedEncryption.Decrypt(_encryptedString, key);
            var arr = decryptedString.Split(_delim);
            // If there are fewer than three parts, the fields stay as they are; after Encrypt,
            // that means null values.
            if (arr.Length >= 3)
            {
                // The previous SecureString is disposed before it is replaced by the decrypted
                // password.
                if (_pass != null)
                {
                    _pass.Dispose();
                }
                _userName = arr[0];
                _pass = SecureStringHelper.ToSecureString(arr[1]);
                _suffix = arr[2];
            }
        }

        public void Reset()
        {
            if (_pass != null)
            {
                _pass.Dispose();
                _pass = null;
            }
            _userName = _suffix = null;
        }
    }
}
