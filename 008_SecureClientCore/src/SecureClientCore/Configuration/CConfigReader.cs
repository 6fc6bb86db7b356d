/*
 * Reads typed values from the application's appSettings section and writes values back to the
 * executable's configuration file. The int, double and URL readers all go through
 * GetStringFromAppConfig. That method turns a missing or disallowed empty key into a
 * CCoreException listing the keys that do exist. Parse failures become a CCoreException with
 * InternalConfigReadError. WriteValueToAppConfig saves to disk and then refreshes appSettings, so
 * later reads through ConfigurationManager see the new value.
 */
using System;
using System.Configuration;
using System.Globalization;
using SecureClientCore.Properties;

namespace SecureClientCore.Configuration
{
    public class CConfigReader
    {
        /// <summary>
        /// Protected, so instances come only from derived classes.
        /// </summary>
        protected CConfigReader()
        { }

        /// <summary>
        ///     This is only for reading from app.config
        /// </summary>
        public int GetIntFromAppConfig(string key, int? defaultValue = null)
        {
            string strValue;

            try
            {
                // Passing whether a default exists as allowEmptyValue means that, with a default,
                // only a missing key falls back to it; an empty value is returned here and then
                // fails in int.Parse below.
                strValue = GetStringFromAppConfig(key, defaultValue.HasValue);
            }
            catch (CCoreException ex)
            {
                if (defaultValue.HasValue)
                    return defaultValue.Value;
                throw;
            }

            try
            {
                // Parsed with the invariant culture; any failure, including empty text, becomes
                // InternalConfigReadError.
                return int.Parse(strValue, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new CCoreException(EErrorCodes.InternalConfigReadError);
            }
        }

        /// <summary>
        ///     This is only for reading from app.config
        /// </summary>
        public double GetDoubleFromAppConfig(string key)
        {
            var strValue = GetStringFromAppConfig(key);

            try
            {
                // Invariant culture, so "1.5" reads as 1.5 whatever the machine's regional
                // settings; a parse failure becomes InternalConfigReadError.
                return double.Parse(strValue, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new CCoreException(EErrorCodes.InternalConfigReadError);
            }
        }

        /// <summary>
        ///     This is only for reading from app.config
        /// </summary>
        public string GetStringFromAppConfig(string key, bool allowEmptyValue = false)
        {
            string result;

            try
            {
                result = ConfigurationManager.AppSettings[key];

                // A missing key (null) always throws; an empty string throws only when
                // allowEmptyValue is false.
                if (allowEmptyValue == false || result == null)
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        throw new CCoreException(String.Format(Resources.Error_3, key,
                                                               String.Join(", ",
                                                                           ConfigurationManager.AppSettings
                                                                               .AllKeys)),
                                                 EErrorCodes.InternalConfigReadError);
                    }
                }

                // The literal "#comment" is read as an empty string, and this check runs after the
                // empty check, so it is returned even when allowEmptyValue is false.
                if (result == "#comment")
                    result = "";
            }
            catch (CCoreException ex)
            {
                // Rethrown unchanged so the message listing the known keys is not replaced by the
                // generic one below.
                throw;
            }
            catch
            {
                // Any other failure is reported with the configuration file path and the key.
                throw new CCoreException(
                    String.Format(Resources.Error_4, AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, key),
                    EErrorCodes.InternalConfigReadError);
            }
            return result;
        }

        public string GetUrlFromAppConfig(string key)
        {
            var value = GetStringFromAppConfig(key);

            // Splits on the "{{}}" marker and appends it back between the parts, so the returned
            // text keeps each marker in its place.
            var urlParts = value.Split(new[] { "{{}}" }, StringSplitOptions.None);
            var url = new System.Text.StringBuilder(urlParts[0]);
            var totalParts = urlParts.Length;

            for (var part = 1; part < totalParts; part++)
            {
                url.Append("{{}}");
                url.Append(urlParts[part]);
            }

            return url.ToString();
        }

        public void WriteValueToAppConfig(string key, string value)
        {
            try
            {
                var configurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // KeyExists reads the loaded appSettings, not configurationFile; an existing entry
                // is removed and re-added with the new value.
                if (KeyExists(key))
                {
                    var configuration = configurationFile.AppSettings.Settings;
                    configuration.Remove(key);
                    configuration.Add(key, value);
                }
                else
                {
                    configurationFile.AppSettings.Settings.Add(key, value);
                }

                // Modified writes only changed settings; RefreshSection then drops the cached
                // section so the next AppSettings lookup reads the saved file.
                configurationFile.Save(ConfigurationSaveMode.Modified);

                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (CCoreException)
            {
                throw;
            }
            catch
            {
                // Failures other than CCoreException are wrapped in a CCoreException carrying the
                // Error_5 resource message.
                throw new CCoreException(Resources.Error_5);
            }
        }

        public T GetEnumProperty<T>(string value)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for unknown names;
            // that exception is not wrapped in CCoreException.
            return (T)Enum.Parse(typeof(T), value);
        }

        public bool KeyExists(string key)
        {
            // A key present with an empty value still counts as existing; only a missing key gives
            // null.
            return null != ConfigurationManager.AppSettings[key];
        }
    }
}
