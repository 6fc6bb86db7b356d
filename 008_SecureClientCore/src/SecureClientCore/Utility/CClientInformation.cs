/*
 * Collects a system-information string once, at construction, from a SystemInfoLibraryClass
 * pointed at an information file in the updater directory under the application base directory,
 * and exposes the result read-only.
 */
using System;
using System.IO;

using AlvoNo;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Utility
{
    public class CClientInformation
    {
        /// <summary>
        /// Passed as is to GetSystemInformation; because it is a public static field, a change
        /// affects only instances built afterwards.
        /// </summary>
        public static string m_WebMode = "3";
        readonly string m_ClientInformation = string.Empty;

        public CClientInformation()
        {
            #region Network Information
            try
            {
                SystemInfoLibraryClass systemInfoLibrary = new SystemInfoLibraryClass(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.Default.UPDATER_DIRECTORY_NAME), Settings.Default.UPDATER_INFORMATION_FILE));
                m_ClientInformation = systemInfoLibrary.GetSystemInformation(m_WebMode);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so ClientInformation stays string.Empty
                // rather than the constructor throwing.
                Logger.GetInstance().LogException(ex, "Surpass.Client.SecureClientCore.Utility", "CClientInformation", 206);
                Console.WriteLine(ex.Message);
            }
            #endregion Network Information
        }

        public string ClientInformation
        {
            get
            {
                return m_ClientInformation;
            }
        }
    }
}
