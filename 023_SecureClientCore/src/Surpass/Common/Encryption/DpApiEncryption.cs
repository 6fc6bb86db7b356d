/*
 * Turns a secure string into a Base64 blob protected by the Windows Data Protection API, and turns
 * such a blob back into a read-only secure string. The text is converted to UTF-16 bytes for
 * protection and from UTF-16 bytes when read back. The security level picks the protection scope,
 * and both it and the optional entropy must match between encrypt and decrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security;

namespace Surpass.Common.Encryption
{
    public class DpApiEncryption
    {
        // Encrypt a string using Data Protection API
        public string EncryptString(SecureString input, ESecurityLevel securityLevel, byte[] optionalEntropy = null)
        {
            // The secure string is first copied into an ordinary managed string, then encoded as
            // UTF-16, since that is what Unprotect's output is decoded with.
            byte[] encryptedData = ProtectedData.Protect(
                Encoding.Unicode.GetBytes(ToInsecureString(input)),
                optionalEntropy,
                GetSecurityScope(securityLevel));

            return Convert.ToBase64String(encryptedData);
        }

        // Decrypt a BASE64 string into a secure string using Data Protection API
        public SecureString DecryptString(string encryptedData, ESecurityLevel securityLevel, byte[] optionalEntropy = null)
        {
            // Any failure, such as bad Base64, a different scope or entropy than was used to
            // encrypt, or an unknown security level, is caught and yields an empty secure string
            // rather than an exception.
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    optionalEntropy,
                    GetSecurityScope(securityLevel));

                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                return new SecureString();
            }
        }

        public SecureString ToSecureString(string input)
        {
            string str = input;
            // Characters are appended one by one, then the string is made read-only, so callers
            // cannot append to or change the result.
            SecureString secureString = new SecureString();
            for (int index = 0; index < str.Length; ++index)
            {
                char ch = str[index];
                secureString.AppendChar(ch);
            }
            secureString.MakeReadOnly();
            return secureString;
        }

        public string ToInsecureString(SecureString input)
        {
            string result = string.Empty;

            // The secure contents are copied into an unmanaged BSTR, which is then read into a
            // managed string.
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                result = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                // The BSTR is zeroed and freed in finally even if reading it throws.
                Marshal.ZeroFreeBSTR(ptr);
            }

            return result;
        }

        private DataProtectionScope GetSecurityScope(ESecurityLevel securityLevel)
        {
            if (securityLevel == ESecurityLevel.UserSecurity)
                return DataProtectionScope.CurrentUser;
            if(securityLevel == ESecurityLevel.MachineSecurity)
                return DataProtectionScope.LocalMachine;

            // Any level other than user or machine has no matching scope and is rejected.
            throw new ArgumentOutOfRangeException(nameof(securityLevel));
        }
    }
}
