/*
 * Checks whether any running process has a name in a fixed blacklist, which holds one entry, and
 * reports the first match through an out parameter. A single shared instance is created lazily on
 * the first access to Instance. If an app setting exactly matches a constant, compared ordinally,
 * the check is skipped and a warning is logged instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using System.Collections.Specialized;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class ApplicationBlacklistDetector
    {
        public static ApplicationBlacklistDetector Instance => Lazy.Value;
        private static readonly Lazy<ApplicationBlacklistDetector> Lazy = new Lazy<ApplicationBlacklistDetector>();

        /// <summary>
        /// Entries are matched against Process.ProcessName, which has no .exe extension, using the
        /// HashSet's default case-sensitive string comparison.
        /// </summary>
        private readonly HashSet<string> _appsBlacklist = new HashSet<string>()
        {
            "VBoxHeadless"
        };

        public bool IsViolationDetected(IConstants constants, NameValueCollection appSettings, out string restrictedApp)
        {
            if (constants == null)
            {
                throw new ArgumentNullException(nameof(constants));
            }

            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }
            // Sets restrictedApp before either early false return, so the out value is defined on
            // every non-throwing path.
            restrictedApp = null;
            var bypassSetting = appSettings[constants.APPLICATIONS_BLACKLIST_BYPASS_APP_SETTING];
            if ((bypassSetting != null)
                && bypassSetting.Equals(constants.APPLICATIONS_BLACKLIST_BYPASS_SECURE_STRING, StringComparison.Ordinal))
            {
                Logger.GetInstance().LogWarning(constants.APPLICATIONS_BLACKLIST_BYPASS_LOG_MESSAGE, nameof(ApplicationBlacklistDetector), nameof(this.IsViolationDetected));
                return false;
            }
            var detectedBlackListedApp = FindBlacklistedApp();
            if (detectedBlackListedApp == null)
            {
                return false;
            }
            restrictedApp = detectedBlackListedApp.ProcessName;
            return true;
        }

        private Process FindBlacklistedApp()
        {
            // Returns the first match in the order GetProcesses yields, so when several processes
            // match only one name is reported.
            return Process
                .GetProcesses()
                .FirstOrDefault(x => _appsBlacklist.Contains(x.ProcessName));
        }
    }
}
