using System.Configuration;
using System.Reflection;

namespace SecureClientCore.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// The getters read each setting under a key of its own (this[key]), not under the property's name, so
        /// each key gets its setting: application scoped, read from the config file's applicationSettings
        /// (&lt;setting name="key"&gt;), with the property's default value. (Called from the constructor, which the
        /// static Default runs before other static fields are set: the keys are kept here.)
        /// </summary>
        private void AddPropertiesUnderReadKeys()
        {
            var readKeys = new[,]
            {
                { "190672", nameof(SecureClientCore_AssessmentService_AssessmentService) },
                { "190621", nameof(SecureClientCore_InvigilateService_InvigilateService) },
                { "190534", nameof(SecureClientCore_MembershipService_MembershipService) },
                { "190515", nameof(UPDATER_DIRECTORY_NAME) },
                { "190490", nameof(UPDATER_INFORMATION_FILE) },
                { "191459", nameof(CUSTOM_CLIENT_FILENAME) }
            };
            var properties = Properties;
            var provider = Providers[nameof(LocalFileSettingsProvider)];
            for (var i = 0; i < readKeys.GetLength(0); i++)
            {
                var key = readKeys[i, 0];
                if (properties[key] != null)
                {
                    continue;
                }

                var defaultValue = typeof(Settings).GetProperty(readKeys[i, 1]).GetCustomAttribute<DefaultSettingValueAttribute>();
                var attributes = new SettingsAttributeDictionary
                {
                    { typeof(ApplicationScopedSettingAttribute), new ApplicationScopedSettingAttribute() }
                };
                properties.Add(new SettingsProperty(key, typeof(string), provider, false, defaultValue?.Value,
                    SettingsSerializeAs.String, attributes, false, false));
            }
        }
    }
}
