/*
 * Converts between plain strings and SecureString; null and empty input both map to null on the
 * way in.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace SecureClient.AdminConsole.Utility
{
    public static class SecureStringHelper
    {
        public static SecureString ToSecureString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            var secureString = new SecureString();
            for (var idx = 0; idx < str.Length; idx++)
            {
                var c = str[idx];
                secureString.AppendChar(c);
            }

            // Making it read-only stops callers from appending to the returned value.
            secureString.MakeReadOnly();
            return secureString;
        }

        public static String ToPlainString(SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            var umanagedString = IntPtr.Zero;
            try
            {
                // The content is copied to unmanaged memory just long enough to build a managed
                // string. The finally block zeroes and frees that buffer, even if the copy throws.
                umanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(umanagedString);
            }
            finally
            {
                if (umanagedString != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(umanagedString);
                }
            }
            
        }
    }
}
