/*
 * Reports details of the running Windows installation: the product name through a WMI query, and
 * whether the OS version is 10 or later through Environment.OSVersion.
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

            using (var query = new ManagementObjectSearcher("Select * from Win32_OperatingSystem", "root\\CIMV2"))
            {
                using (var queryResult = query.Get().GetEnumerator())
                {
                    while (queryResult.MoveNext())
                    {
                        var managementObject = queryResult.Current;

                        // WMI's Name holds the product name followed by '|'-separated extra
                        // details; only the text before the first '|' is kept, and if several
                        // objects come back, the last one wins.
                        productName = managementObject["Name"].ToString().Split('|')[0];

                    }
                }
            }

            // Stays empty when the query returns no objects.
            return productName;
        }

        public static bool IsWindowsTenOrHigher()
        {
            try
            {
                var platform = Environment.OSVersion;

                return platform.Platform == PlatformID.Win32NT && platform.Version.Major >= 10;
            }
            catch (Exception ioException)
            {
                // Any failure is logged and treated as not Windows 10 or higher.
                Logger.GetInstance().LogException("Operating system value cannot be seen", ioException);

                return false;
            }
        }
    }
}
