using System;
using System.Globalization;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Configuration
{
    public class CConstants : CConfigReader
    {
        public static readonly CLog.LoggingLevels LOGGING_LEVEL = GetLoggingLevel();
        public static readonly string LOGGING_PATH = AppDomain.CurrentDomain.BaseDirectory + GetLogName();
        public static readonly bool LOG_EXCEPTIONS = LogExceptions();

        public static readonly string UPDATES_STORAGE_DIRECTORY_NAME = GetStringFromAppConfig("updateDirectory");
        public static readonly string UPDATES_STORAGE_PATH = AppDomain.CurrentDomain.BaseDirectory + UPDATES_STORAGE_DIRECTORY_NAME; 
        
        public static readonly string BACKUP_DIRECTORY_PATH = AppDomain.CurrentDomain.BaseDirectory + GetStringFromAppConfig("backupDirectoryPath");

        public static readonly string BACKUP_TEMP_DIRECTORY_PATH = BACKUP_DIRECTORY_PATH + @"\temp";

        public static readonly string DEFAULT_TEMPORARY_FILE_EXTENSION = "temporaryFileExtension";
        public static readonly string FILE_DELETION_SCRIPT_NAME = GetStringFromAppConfig("fileDeletionScriptFilename");
        public static readonly string SQL_UPDATES_SCRIPT_NAME = SilentlyGetStringFromAppConfig("updatesScriptFilename");
        public static readonly string SQL_UPDATES_PROCEDURE_NAME = "USP_APPLY_UPDATE";
        public static readonly string SQL_UPDATES_PROCEDURE_ARGUMENT_NAME = "@VAR_CYCLE_NUMBER"; 
        public static readonly string CONFIG_FILE_NAME = GetStringFromAppConfig("parentAppConfigFilename");
        public static readonly string CONFIG_UPDATES_SCRIPT_NAME = GetStringFromAppConfig("parentConfigUpdatesFilename");
        public static readonly string WINDOWS_SERVICE_UPDATE_DIRECTORY_NAME = SilentlyGetStringFromAppConfig("windowsServiceUpdateDirectory");
        public static readonly string WINDOWS_SERVICE_CONFIG_FILE_NAME = SilentlyGetStringFromAppConfig("windowsServiceConfigFileName");

        public static readonly string UPDATE_COMPLETED_FILE_NAME = GetStringFromAppConfig("updatesCompletedFileName");

        public static readonly string SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME = GetStringFromAppConfig("softwareUpdaterUpdateDirectory");
        public static readonly string UPDATER_DIRECTORY_NAME = SilentlyGetStringFromAppConfig("UpdaterDirectoryname");

        public static readonly int NUMBER_OF_HALF_SECONDS_TO_WAIT_FOR_WIN_SERVICE_STOP = 10;

        public static readonly string APPLICATION_INFO_FILENAME = "data.txt"; // constant filename - no need to get from config
        public static readonly int WEB_SERVICE_RETRY_COUNT = 8;

        public static readonly int REMOTE_CALL_TIMEOUT_MILLISECONDS = GetIntFromAppConfig("remoteCallTimeoutMilliseconds");

        private CConstants()
        {
        }

        private static CLog.LoggingLevels GetLoggingLevel()
        {
            var levelString = (SilentlyGetStringFromAppConfig("loggingLevel") ?? string.Empty).ToLower(CultureInfo.InvariantCulture);

            switch (levelString)
            {
                case "none":
                    return CLog.LoggingLevels.None;
                case "error":
                    return CLog.LoggingLevels.Error;
                case "informational":
                    return CLog.LoggingLevels.Informational;
                case "verbose":
                    return CLog.LoggingLevels.Verbose;
                default:
                    return CLog.LoggingLevels.None;
            }
        }

        private static string GetLogName()
        {
            var logName = SilentlyGetStringFromAppConfig("logName");

            if (logName != null)
            {
                return logName;
            }

            return @"SoftwareUpdate.log"; // default log name

        }

        private static bool LogExceptions()
        {
            var logToLog = SilentlyGetStringFromAppConfig("logExceptions");

            if (logToLog != null)
            {
                return logToLog.ToLower(CultureInfo.InvariantCulture) == "true";
            }

            return false;
        }        
    }
}
