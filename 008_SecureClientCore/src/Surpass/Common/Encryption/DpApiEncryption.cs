using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Surpass.Common.Encryption
{
    /// <summary>
    /// Handle encryption and decryption using the Data Protection API
    /// Microsoft provides protection when encrypting data using the DPAPI for both Windows Desktop and UWP applications.
    /// DPAPI supports two scopes: CurrentUser and LocalMachine.
    /// </summary>
    public class DpApiEncryption
    {
        /// <summary>
        /// Will encrypt the passed value
        /// </summary>
        /// <param name="input">The value that should be encrypted</param>
        /// <param name="securityLevel">Used to scope the encryption</param>
        /// <param name="optionalEntropy">Additional secret key</param>
        public string EncryptString(SecureString input, ESecurityLevel securityLevel, byte[] optionalEntropy = null)
        {
            // Bytes are UTF-16 (Encoding.Unicode), which DecryptString decodes the same way. The
            // plaintext exists briefly as an ordinary string.
            return Convert.ToBase64String(
                System.Security.Cryptography.ProtectedData.Protect(
                    Encoding.Unicode.GetBytes(ToInsecureString(input)),
                    optionalEntropy,
                    GetDataProtectionScope(securityLevel)));
        }

        /// <summary>
        /// Will decrypt the passed string into a secure string
        /// </summary>
        /// <param name="encryptedData">The encrypted string</param>
        /// <param name="securityLevel">Used to scope the encryption</param>
        /// <param name="optionalEntropy">Additional secret key</param>
        public SecureString DecryptString(string encryptedData, ESecurityLevel securityLevel, byte[] optionalEntropy = null)
        {
            // Any failure, such as invalid Base64, null input, another scope or entropy, or data
            // protected for another user or machine, returns an empty SecureString. Callers cannot
            // tell failure from empty data.
            try
            {
                byte[] decryptedData = System.Security.Cryptography.ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    optionalEntropy,
                    GetDataProtectionScope(securityLevel));
                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                return new SecureString();
            }
        }

        /// <summary>
        /// Will convert a string to a secure string
        /// </summary>
        /// <param name="input">Unencrypted string</param>
        /// <returns>Secure string</returns>
        public SecureString ToSecureString(string input)
        {
            SecureString secure = new SecureString();
            // A null input throws NullReferenceException here.
            foreach (char c in input)
            {
                secure.AppendChar(c);
            }
            // The string is made read-only so holders cannot append to or change the value.
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Will convert a secure string to a string
        /// </summary>
        /// <param name="input">secure string</param>
        /// <returns>plain unencrypted string</returns>
        public string ToInsecureString(SecureString input)
        {
            string returnValue = string.Empty;
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                returnValue = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                // The BSTR is zeroed and freed even if the copy throws. The returned string stays
                // in managed memory.
                Marshal.ZeroFreeBSTR(ptr);
            }
            return returnValue;
        }

        /// <summary>
        /// Will get the data protection scope to use based on the passed security level
        /// </summary>
        private DataProtectionScope GetDataProtectionScope(ESecurityLevel securityLevel)
        {
            // Low means only the same Windows user can unprotect the data. High means any user on
            // this machine can.
            if (securityLevel == ESecurityLevel.Low)
            {
                return DataProtectionScope.CurrentUser;
            }
            else if (securityLevel == ESecurityLevel.High)
            {
                return DataProtectionScope.LocalMachine;
            }

            // Any other value throws, because there is no default scope.
            throw new ArgumentOutOfRangeException("securityLevel");
        }
    }
}
