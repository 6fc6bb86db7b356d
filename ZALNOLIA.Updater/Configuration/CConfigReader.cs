/*
 * Reads appSettings values through ConfigurationManager in a strict form and a lenient form. The
 * strict string reader turns a missing or empty value, or any read failure, into a
 * CUpdateException. The int reader builds on it and wraps parse failures the same way. The lenient
 * reader swallows failures and returns null.
 */
using System;
using System.CodeDom;
using System.Configuration;
using System.ServiceProcess;

namespace ZALNOLIA.Updater.Configuration
{
    public class CConfigReader
    {
        protected CConfigReader()
        {

        }

        public static int GetIntFromAppConfig(string key)
        {
            int IntVersion;
            // This call sits outside the try, so its CUpdateException reaches the caller without
            // being wrapped again.
            var StringVersion = GetStringFromAppConfig(key);
            try
            {
                IntVersion = int.Parse(StringVersion);
            }
            catch (Exception e)
            {
                throw new CUpdateException("Error parsing int", e);
            }

            return IntVersion;
        }

        public static string GetStringFromAppConfig(string key)
        {
            string stringFromConfig = null;

            try
            {
                stringFromConfig = ConfigurationManager.AppSettings[key];

                if (string.IsNullOrEmpty(stringFromConfig))
                {
                    throw new CUpdateException("The appSetting: " + key + " has no value in config file");
                }
            }
            catch (CUpdateException e)
            {
                // Caught separately so the no-value exception leaves as it is instead of being
                // wrapped by the general handler below.
                throw e;
            }
            catch (Exception ex)
            {
                throw new CUpdateException("Error getting appSetting from config file: " + key, ex);
            }
            
            return stringFromConfig;
        }

        public static string SilentlyGetStringFromAppConfig(string key)
        {
            string stringFromConfig = null;

            try
            {
                // Gives null for a missing key or a failed read; an empty value is returned as it
                // is.
                stringFromConfig = ConfigurationManager.AppSettings[key];
            }
            catch
            {
            }

            return stringFromConfig;
        }
    }
}
