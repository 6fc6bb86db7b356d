/*
 * Checks registry values under the current user's input personalization and touch keyboard
 * settings to decide whether Windows text input features count as a violation. IsViolationDetected
 * first reads an app setting. When that setting is absent or equals a configured constant, the
 * registry check runs; otherwise a warning is logged and false is returned. Callers reach the
 * detector through a lazily created shared instance.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Win32;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class WinTextInputExperienceDetector
    {
        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; with the default constructor creates the instance once, thread-safely, on
        /// first access to Instance.
        /// </summary>
        private static readonly Lazy<WinTextInputExperienceDetector> Lazy =
            new Lazy<WinTextInputExperienceDetector>();

        public static WinTextInputExperienceDetector Instance => Lazy.Value;

        #endregion

        public bool IsFeatureEnabledInRegistry()
        {
            var result = false;
            var writingRegisterKeys = new[]
            {
                "IsKeyboardTextPredictionOn",
                "IsHandwritingPanelOn",
                "EnableExtendedTextInputPanelExperience"
            };
            var tabletTipRegisterKeys = new[]
            {
                "LanguageModelTuning",
                "OneHandMode"
            };

            try
            {
                const string inputSettingsPath = @"Software\Microsoft\InputPersonalization\Settings";
                var inputSettings = Registry.CurrentUser.OpenSubKey(inputSettingsPath);

                // Any value other than "0" counts as enabled, and so does a missing value or
                // missing subkey, because GetRegisterValue then yields null. For example,
                // IsHandwritingPanelOn set to 1, or absent, returns true at once.
                if (writingRegisterKeys.Any(x => GetRegisterValue(inputSettings, x) != "0"))
                {
                    Logger.GetInstance().LogDebugEvent(
                        "Violation Registers(2) Found in: Software\\Microsoft\\InputPersonalization\\Settings",
                        "IsFeatureEnabledInRegistry", "WinTextInputExperienceDetector");
                    result = true;

                    return result;
                }

                const string tabletTippSettingsPath = @"Software\Microsoft\TabletTip\1.7";
                var tabletTip = Registry.CurrentUser.OpenSubKey(tabletTippSettingsPath);
                // These keys are tested the other way round: anything other than "1", including an
                // absent value, sets the result.
                if (tabletTipRegisterKeys.Any(x => GetRegisterValue(tabletTip, x) != "1"))
                {
                    Logger.GetInstance().LogDebugEvent(
                        "Violation Registers(2) Found in: Software\\Microsoft\\TabletTip\\1.7",
                        "IsFeatureEnabledInRegistry", "WinTextInputExperienceDetector");
                    result = true;
                }
            }
            catch (Exception e)
            {
                // Only the message of a registry error is logged, and the method then returns
                // false.
                Logger.GetInstance()
                    .LogError("WinTextInputExperienceDetector IsFeatureEnabledInRegistry Registry Error", e.Message,
                        "WinTextInputExperienceDetector");
            }
            return result;
        }

        public bool IsViolationDetected(IConstants constants, NameValueCollection appSettings)
        {
            if (constants == null)
                throw new ArgumentNullException(nameof(constants));

            if (appSettings == null)
                throw new ArgumentNullException(nameof(appSettings));

            var enableAppSetting = appSettings[constants.ENABLE_WINDOWS_TEXT_EXPERIENCE_APP_SETTING];
            var appSetting = enableAppSetting;
            var hasAppSetting = appSetting != null;
            var isSecureAppSetting = hasAppSetting &&
                                     appSetting.Equals(constants.ENABLE_WINDOWS_TEXT_EXPERIENCE_SECURE_STRING,
                                     StringComparison.OrdinalIgnoreCase);
            // Example: with no setting, or a setting equal to the constant ignoring case, the
            // registry check runs; any other value gives a warning and false.
            if (!hasAppSetting || isSecureAppSetting)
                return IsFeatureEnabledInRegistry();

            Logger.GetInstance().LogWarning(
                constants.ENABLE_WINDOWS_TEXT_EXPERIENCE_LOG_MESSAGE,
                "Core", "WinTextInputExperienceDetector");
            return false;
        }

        /// <summary>
        /// Returns null when the key is null or the value is absent, and both callers treat null as
        /// not matching.
        /// </summary>
        private static string GetRegisterValue(RegistryKey registryKey, string key)
        {
            return registryKey?.GetValue(key)?.ToString();
        }
    }
}
