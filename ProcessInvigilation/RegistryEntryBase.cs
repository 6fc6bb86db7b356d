/*
 * Offers shared registry helpers: reading a subkey's default value with a looked-up substring
 * removed, and deriving a process name from a file path, where one looked-up name maps to another.
 */
using Microsoft.Win32;
using System.Globalization;
using System.IO;

namespace ProcessInvigilation
{
    public class RegistryEntryBase
    {
        protected static string GetRegistryDefaultValue(RegistryKey regkey)
        {
            // Throws if the subkey or its default value is missing, since neither result is
            // checked for null.
            return regkey.OpenSubKey(StringTable.Lookup(19792)).GetValue(string.Empty).ToString().Replace(StringTable.Lookup(19877), string.Empty);
        }

        protected static string GetProcessName(string keyNameToAssign)
        {
            // Keeps the file name up to its first dot, so "a.b.exe" yields "a".
            var splittedFileName = new FileInfo(keyNameToAssign).Name.Split('.')[0];
            if (splittedFileName.ToLower(CultureInfo.CurrentCulture) == StringTable.Lookup(19899))
            {
                return StringTable.Lookup(19890);
            }
            return splittedFileName;
        }
    }
}
