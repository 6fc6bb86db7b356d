/*
 * Reads typed values from the application's appSettings and writes values back to the executable's
 * configuration file. GetStringFromAppConfig does the lookup for the int, double and URL readers
 * and reports a missing or empty key as a CCoreException with InvalidConfigFile. The number
 * readers turn parse failures into ParsingError. WriteValueToAppConfig saves to disk and then
 * refreshes the cached section, so later reads in the same process see the new value. The
 * constructor is protected, so only derived classes can create instances.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace SecureClientCore.Utility
{
    public class CConfigReader
    {
        protected CConfigReader()
        {
            
        }

        public int GetIntFromAppConfig(string key, int? defaultValue = null)
        {
            string sParsedValue;
            try
            {
                sParsedValue = GetStringFromAppConfig(key);
            }
            catch (CCoreException)
            {
                // A missing or empty key falls back to the default when one is given, e.g.
                // GetIntFromAppConfig("Port", 80) with Port unset returns 80; without a default
                // the lookup error is rethrown.
                if (defaultValue != null)
                    return (int)defaultValue;
                throw;
            }

            try
            {
                // Invariant culture makes "1200" parse to 1200 on any machine; text such as "12.5"
                // or "abc" fails and is reported as ParsingError, even when a default was passed.
                return int.Parse(sParsedValue, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new CCoreException(EErrorCodes.ParsingError);
            }
        }

        public double GetDoubleFromAppConfig(string key)
        {
            var sParsedValue = GetStringFromAppConfig(key);

            try
            {
                return double.Parse(sParsedValue, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new CCoreException(EErrorCodes.ParsingError);
            }
        }

        public string GetStringFromAppConfig(string key, bool allowEmptyValue = false)
        {
            string sParsedValue;
            try
            {
                var tmp = ConfigurationManager.AppSettings[key];
                sParsedValue = tmp;

                // With allowEmptyValue false, both null and "" throw; with it true, only a missing
                // key (null) throws and "" is returned.
                if (!allowEmptyValue || sParsedValue == null)
                {
                    if (string.IsNullOrEmpty(sParsedValue))
                        throw new CCoreException(
                            String.Format("{0} has not been set \n {1}", key,
                                string.Join("\n", ConfigurationManager.AppSettings.AllKeys)),
                            EErrorCodes.InvalidConfigFile);
                }

                // This literal is compared after the empty check, so it comes back as "" even when
                // allowEmptyValue is false.
                if (sParsedValue == "${resourcepitaclocation}") 
                    sParsedValue = "";
            }
            catch (CCoreException)
            {
                throw;
            }
            catch
            {
                throw new CCoreException(
                    String.Format("{0} does not contain the configuration key: \"{1}\"",
                        AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, key),
                    EErrorCodes.InvalidConfigFile);
            }

            return sParsedValue;
        }

        public string GetUrlFromAppConfig(string key)
        {
            var unParsedUrl = GetStringFromAppConfig(key);
            // Splitting on "~/" and putting it back between the parts rebuilds the value as read,
            // e.g. "a~/b" gives ["a","b"] and returns "a~/b".
            var parts = unParsedUrl.Split(new[] { "~/" }, StringSplitOptions.None);

            var urlBuilder = new System.Text.StringBuilder(parts[0]);

            var count = parts.Length;
            for (var i = 1; i < count; i++)
            {
                urlBuilder.Append("~/");
                urlBuilder.Append(parts[i]);
            }

            return urlBuilder.ToString();
        }

        /// <summary>
        ///     Writes or updates the required Value in the AppConfig.
        /// </summary>
        public void WriteValueToAppConfig(string key, string value)
        {
            try
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                if (KeyExists(key))
                {
                    configuration.AppSettings.Settings.Remove(key);
                }
                configuration.AppSettings.Settings.Add(key, value);

                configuration.Save(ConfigurationSaveMode.Modified);

                // Without the refresh, ConfigurationManager.AppSettings keeps serving the values
                // it cached before the save.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (CCoreException)
            {
                throw;
            }
            catch
            {
                throw new CCoreException("GenericError");
            }
        }

        public T GetEnumProperty<T>(string value)
        {
            // Enum.Parse matches names case-sensitively and also accepts numeric text; an unknown
            // name raises ArgumentException, not CCoreException.
            return (T)Enum.Parse(typeof(T), value);
        }

        public bool KeyExists(string key)
        {
            // A key set to an empty value still counts as existing.
            return ConfigurationManager.AppSettings[key] != null;
        }

    }
}
