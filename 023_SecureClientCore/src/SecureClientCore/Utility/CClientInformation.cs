/*
 * Gathers a system information string once, at construction, from a library object given the path
 * of the updater information file under the application's base directory. It exposes that string
 * and a fixed delivery platform name. Any failure is logged and written to the console, and
 * ClientInformation then stays an empty string.
 */
using System;
using System.IO;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using AlvoNo;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Builds client operating information.
    /// </summary>
    public class CClientInformation
    {
        #region .Ctr

        public CClientInformation()
        {
            try
            {
                SystemInfoLibraryClass _clientInformation;
                // The static m_WebMode is read only here, so it must be set before an instance is
                // created to change the result.
                m_ClientInformation = (_clientInformation = new SystemInfoLibraryClass(
                   Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.Default.UPDATER_DIRECTORY_NAME), Settings.Default.UPDATER_INFORMATION_FILE)))
                   .GetSystemInformation(m_WebMode);
            }
            catch (Exception _exception)
            {
                Logger.GetInstance().LogException(_exception, Constants.CLASS_UTILITY, "CClientInformationConstructor", 429);
                Console.WriteLine(_exception.Message);
            }
        }

        #endregion

        #region Fields.Private

        private readonly string m_ClientInformation = string.Empty;

        #endregion

        #region Properties.Public

        public string ClientInformation
        {
            get { return m_ClientInformation; }
        }

        #endregion

        /// <summary>
        /// Public and static, so a change affects every instance created afterwards.
        /// </summary>
        public static string m_WebMode = "true";

        /// <summary>
        /// The platform the exam is delivered on.
        /// </summary>
        public string DeliveryPlatform
        {
            get { return Constants.DELIVERY_PLATFORM; }
        }

        private static class Constants
        {
            public const string CLASS_UTILITY = "SecureClientCore.Utility";
            public const string DELIVERY_PLATFORM = "SecureClient";
        }
    }
}
