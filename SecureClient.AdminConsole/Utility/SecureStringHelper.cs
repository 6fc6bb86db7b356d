namespace SecureClient.AdminConsole.Utility
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Converts between plain strings and SecureString.
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Creates a secure string from a regular string.
        /// </summary>
        /// <param name="str">A plain string</param>
        /// <returns>A secure string</returns>
        public static SecureString ToSecureString(string str)
        {
            // Null or empty input gives null, not an empty SecureString.
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            var secureString = new SecureString();
            foreach (var chr in str)
            {
                secureString.AppendChar(chr);
            }

            // The result is read-only, so callers cannot append to it.
            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Converts a SecureString to a plain text string, if necessary. Use this
        /// at your own risk, only if necessary. DO not store the resulting string!
        /// </summary>
        /// <param name="secureString">The SecureString to convert</param>
        /// <returns>A string</returns>
        public static string ToPlainString(SecureString secureString)
        {
            // Null in gives null out.
            if (secureString == null)
            {
                return null;
            }

            var intPtr = IntPtr.Zero;
            try
            {
                intPtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(intPtr);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even if the conversion throws. The
                // returned managed string is not cleared.
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
                }
            }
        }
    }
}
