/*
 * Creates a logger from appSettings, falling back to defaults for any setting that is missing or
 * malformed. Each call builds a new Logger that writes under Logger.GetLoggingPath().
 */
using SecureClient.Common;
using System.Configuration;
using SecureClientCore.Logging;

namespace SecureClientInitialRun.Logging
{
    public static class LoggingHelper
    {
        public static ILogger GetLoggerInstance()
        {
            #region read configuration

            string maxDateLimitString = ConfigurationManager.AppSettings["MaximumDateLimit"];
            string deleteLogsInDaysString = ConfigurationManager.AppSettings["DeleteLogInDays"];
            string enableLoggingString = ConfigurationManager.AppSettings["EnableLogging"];

            // These defaults survive when a setting is absent or fails to parse, so logging stays
            // off and both day limits stay zero unless configured.
            var maxDateLimit = 0;
            var deleteLogsInDays = 0;
            var enableLogging = false;

            string loggingLevel = ConfigurationManager.AppSettings["Level"];

            if (!string.IsNullOrEmpty(maxDateLimitString))
            {
                int.TryParse(maxDateLimitString, out maxDateLimit);
            }

            if (!string.IsNullOrEmpty(deleteLogsInDaysString))
            {
                int.TryParse(deleteLogsInDaysString, out deleteLogsInDays);
            }

            if (!string.IsNullOrEmpty(enableLoggingString))
            {
                bool.TryParse(enableLoggingString, out enableLogging);
            }

            // A missing level, or one not in the accepted list, becomes INFO before the logger is
            // built.
            if (!IsLogLevelValid(loggingLevel))
            {
                loggingLevel = "INFO";
            }

            #endregion

            return new Logger(Logger.GetLoggingPath(), loggingLevel, maxDateLimit, deleteLogsInDays, enableLogging);
        }

        private static bool IsLogLevelValid(string logLevel)
        {
            string[] acceptableLogLevels = { "DEBUG", "INFO", "WARN", "ERROR", "FATAL" };

            if (string.IsNullOrEmpty(logLevel))
                return false;

            // The match is exact and case-sensitive, so "debug" is rejected and falls back to
            // INFO.
            if (System.Array.IndexOf(acceptableLogLevels, logLevel) != -1)
                return true;

            return false;
        }
    }
}
