/*
 * Holds the updater's settings as static readonly fields, set once in declaration order when the
 * type is first touched. Some are read from appSettings, some are fixed, and paths are built by
 * prefixing the application base directory. A strict read with a missing or empty key throws
 * during type initialization, surfacing as TypeInitializationException. Because all fields
 * initialize together, reading even a logging field needs every strict key present. Lenient reads
 * leave null, and private helpers give the logging settings defaults. Format strings and attribute
 * names describe the XML config-update script.
 */
using System;
using System.Globalization;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Configuration
{
    public class CConstants : CConfigReader
    {
        public static readonly CLog.LoggingLevels LOGGING_LEVEL = GetLoggingLevel();
        /// <summary>
        /// Plain concatenation with no separator inserted; the file name is the configured logName
        /// or SoftwareUpdate.log.
        /// </summary>
        public static readonly string LOGGING_PATH = AppDomain.CurrentDomain.BaseDirectory + GetLogName();
        public static readonly bool LOG_EXCEPTIONS = LogExceptions();

        public static readonly string UPDATES_STORAGE_DIRECTORY_NAME = GetStringFromAppConfig("updateDirectory");
        /// <summary>
        /// Static initializers run in textual order, so this must stay below the directory name;
        /// above it, the null would yield only the base directory.
        /// </summary>
        public static readonly string UPDATES_STORAGE_PATH = AppDomain.CurrentDomain.BaseDirectory + UPDATES_STORAGE_DIRECTORY_NAME; 
        
        public static readonly string BACKUP_DIRECTORY_PATH = AppDomain.CurrentDomain.BaseDirectory + GetStringFromAppConfig("backupDirectoryPath");

        /// <summary>
        /// Appends a fixed backslash, e.g. C:\App\ plus backup gives C:\App\backup\temp.
        /// </summary>
        public static readonly string BACKUP_TEMP_DIRECTORY_PATH = BACKUP_DIRECTORY_PATH + @"\temp";

        /// <summary>
        /// A fixed value, not read from appSettings.
        /// </summary>
        public static readonly string DEFAULT_TEMPORARY_FILE_EXTENSION = "temporaryFileExtension";
        public static readonly string FILE_DELETION_SCRIPT_NAME = GetStringFromAppConfig("fileDeletionScriptFilename");
        /// <summary>
        /// Lenient read: null when the key is absent, so code using it must allow for no SQL script
        /// name.
        /// </summary>
        public static readonly string SQL_UPDATES_SCRIPT_NAME = SilentlyGetStringFromAppConfig("updatesScriptFilename");
        public static readonly string SQL_UPDATES_PROCEDURE_NAME = "USP_APPLY_UPDATE";
        public static readonly string SQL_UPDATES_PROCEDURE_ARGUMENT_NAME = "@VAR_CYCLE_NUMBER"; 
        public static readonly string CONFIG_FILE_NAME = GetStringFromAppConfig("parentAppConfigFilename");
        public static readonly string CONFIG_UPDATES_SCRIPT_NAME = GetStringFromAppConfig("parentConfigUpdatesFilename");
        /// <summary>
        /// Both Windows service settings are lenient and stay null when not configured.
        /// </summary>
        public static readonly string WINDOWS_SERVICE_UPDATE_DIRECTORY_NAME = SilentlyGetStringFromAppConfig("windowsServiceUpdateDirectory");
        public static readonly string WINDOWS_SERVICE_CONFIG_FILE_NAME = SilentlyGetStringFromAppConfig("windowsServiceConfigFileName");

        public static readonly string UPDATE_COMPLETED_FILE_NAME = GetStringFromAppConfig("updatesCompletedFileName");

        public static readonly string SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME = GetStringFromAppConfig("softwareUpdaterUpdateDirectory");
        public static readonly string UPDATER_DIRECTORY_NAME = SilentlyGetStringFromAppConfig("UpdaterDirectoryname");

        /// <summary>
        /// Ten half-second waits make a limit of five seconds in all.
        /// </summary>
        public static readonly int NUMBER_OF_HALF_SECONDS_TO_WAIT_FOR_WIN_SERVICE_STOP = 10;

        public static readonly string APPLICATION_INFO_FILENAME = "data.txt"; // constant filename - no need to get from config
        public static readonly int WEB_SERVICE_RETRY_COUNT = 8;

        /// <summary>
        /// A missing, empty or non-numeric value throws while the type initializes.
        /// </summary>
        public static readonly int REMOTE_CALL_TIMEOUT_MILLISECONDS = GetIntFromAppConfig("remoteCallTimeoutMilliseconds");

        /// <summary>
        /// The null from a lenient read becomes an empty string, so this field is never null.
        /// </summary>
        public static readonly string WEB_SERVICE_UPDATE_TOKEN = SilentlyGetStringFromAppConfig("webServiceUpdateToken") ?? string.Empty;

        // Config update script (parentConfigUpdatesFilename): the operations it lists
        public static readonly string OPERATION_ADD = "/configUpdates/add";
        public static readonly string OPERATION_REMOVE = "/configUpdates/remove";
        public static readonly string OPERATION_MODIFY = "/configUpdates/modify";
        public static readonly string OPERATION_MODIFY_KEY_VALUE = "/configUpdates/modifyKeyValue";

        // Nodes added: {0} value, {1} key, {2} name of the value attribute; with a name: {1} name attribute, {2} its value, {3} key, {4} name of the value attribute
        public static readonly string OPERATION_ADD_NODE = "<add key=\"{1}\" {2}=\"{0}\" />";
        /// <summary>
        /// string.Format(this, "5", "name", "x", "timeout", "value") gives &lt;add name="x"
        /// key="timeout" value="5" /&gt;.
        /// </summary>
        public static readonly string OPERATION_ADD_NODE_WITH_NAME = "<add {1}=\"{2}\" key=\"{3}\" {4}=\"{0}\" />";

        // XPath of the node an operation works on: {0} path, {1} tag name, {2} key attribute name, {3} key value
        public static readonly string OPERATION_REMOVE_BY_KEY = "{0}/{1}[@{2}='{3}']";
        /// <summary>
        /// With no key predicate, the path selects every child with that tag, e.g. every add under
        /// /configuration/appSettings.
        /// </summary>
        public static readonly string OPERATION_REMOVE_WITHOUT_KEY = "{0}/{1}";
        public static readonly string OPERATION_MODIFY_NODE = "{0}/{1}[@{2}='{3}']";
        public static readonly string OPERATION_MODIFY_NODE_WITHOUT_KEY = "{0}/{1}";
        public static readonly string OPERATION_MODIFY_KEY_VALUE_NODE = "{0}/{1}[@{2}='{3}']";

        // Attributes of the operations in the config update script
        public static readonly string PATH_ATTRIBUTE = "path";
        public static readonly string NAME_ATTRIBUTE = "name";
        public static readonly string NAME_VALUE_ATTRIBUTE = "nameValue";
        public static readonly string VALUE_ATTRIBUTE = "value";
        public static readonly string KEY_ATTRIBUTE = "key";
        public static readonly string VALUE_NAME_ATTRIBUTE = "valueName";
        public static readonly string TAG_NAME_ATTRIBUTE = "tagName";
        public static readonly string KEY_NAME_ATTRIBUTE = "keyName";
        public static readonly string KEY_VALUE_ATTRIBUTE = "keyValue";
        public static readonly string VALUE_DEFAULT_ATTRIBUTE = "defaultValue";
        public static readonly string VALUE_NEW_ATTRIBUTE = "newValue";
        public static readonly string VALUE_FORCE_CHANGE_ATTRIBUTE = "forceChange";
        public static readonly string OLD_KEY_NAME_VALUE_ATTRIBUTE = "oldKeyNameValue";
        public static readonly string NEW_KEY_NAME_VALUE_ATTRIBUTE = "newKeyNameValue";
        public static readonly string TRUE = "true";

        /// <summary>
        /// Private, so the type is used only through its static members.
        /// </summary>
        private CConstants()
        {
        }

        private static CLog.LoggingLevels GetLoggingLevel()
        {
            // The value is lowercased with the invariant culture, so VERBOSE and Verbose both
            // match; a missing, empty or unknown value falls back to None.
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

            // Only null falls back to the default, so an empty logName is kept and LOGGING_PATH
            // becomes the bare base directory.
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
                // Any value other than true in some casing, such as yes or 1, gives false.
                return logToLog.ToLower(CultureInfo.InvariantCulture) == "true";
            }

            return false;
        }        
    }
}
