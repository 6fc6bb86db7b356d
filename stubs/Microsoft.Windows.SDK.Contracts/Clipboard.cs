// A stand-in for the Windows Runtime clipboard (Windows.ApplicationModel.DataTransfer.Clipboard, reached from
// .NET Framework through Microsoft.Windows.SDK.Contracts, which is not served), written from its caller in
// SecureClient.UWPDesktop: IsHistoryEnabled() and IsRoamingEnabled(). It reads the current user's clipboard
// settings (HKCU\Software\Microsoft\Clipboard: EnableClipboardHistory, EnableCloudClipboard; 1 = on). Where the
// host has no such settings (no Windows clipboard history, e.g. under Mono on Linux) both answer false.
using Microsoft.Win32;

namespace Windows.ApplicationModel.DataTransfer
{
    public static class Clipboard
    {
        private const string ClipboardSettingsKey = @"Software\Microsoft\Clipboard";

        public static bool IsHistoryEnabled()
        {
            return IsSettingOn("EnableClipboardHistory");
        }

        public static bool IsRoamingEnabled()
        {
            return IsSettingOn("EnableCloudClipboard");
        }

        private static bool IsSettingOn(string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ClipboardSettingsKey))
            {
                object value = key?.GetValue(valueName);
                return value is int number && number == 1;
            }
        }
    }
}
