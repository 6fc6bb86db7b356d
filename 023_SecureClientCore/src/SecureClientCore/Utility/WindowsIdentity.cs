/*
 * Reports facts about the operating system. It gets the product name from a WMI query on
 * Win32_OperatingSystem, and uses Environment.OSVersion to tell whether this is Windows NT with
 * major version 10 or higher.
 */
using System;
using System.Management;
using SecureClientCore.Logging;

namespace SecureClientCore.Utility
{
    public static class WindowsIdentity
    {
        public static string GetWindowsProductName()
        {
            var productName = string.Empty;

            using (var driveQuery = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem", "root\\CIMV2"))
            using (var drives = driveQuery.Get().GetEnumerator())
            {
                // If the query yields several rows the last one wins; with none the result stays
                // empty.
                while (drives.MoveNext())
                {
                    var driverVariable =drives.Current["Caption"].ToString();
                    // Only the text before the first '|' is kept.
                    productName= driverVariable.Split('|')[0];
                }
            }

            return productName;
        }

        public static bool IsWindowsTenOrHigher()
        {
            try
            {
                var os = Environment.OSVersion;

                return (os.Platform == PlatformID.Win32NT) && (os.Version.Major >= 10);
            }
            catch (Exception ex)
            {
                // Any failure is logged and answered as false.
                Logger.GetInstance().LogException("is_win_ten_exp", ex, "Determining if OS is Windows Ten Error", "SecureClientCore");
                return false;
            }

        }
    }
}
