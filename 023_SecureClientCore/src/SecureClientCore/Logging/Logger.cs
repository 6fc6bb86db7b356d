/*
 * Writes the application's log through the static CLog facility, which each Logger constructor
 * configures with file path, level, size limit, archive age and a source-info flag. GetInstance
 * decides where the log goes. Once CHelperMethods.ClientCode is set, it uses a per-client folder
 * under the base directory. Before that, it uses the configured or default path from
 * GetLoggingPath, and the remaining settings come from ConstantsFactory. The public log methods
 * either capture or receive a member name, source file and line, then pass them to WriteLog, which
 * formats one multi-line entry and hands it to CLog at the chosen level.
 */
using System;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Linq;
using System.Configuration;
using System.IO;
using ZALNOLIA.Utilities.Logging;
using SecureClientCore.Utility;
namespace SecureClientCore.Logging
{
    /// <summary>
    /// Settings live in CLog's static properties, so constructing any Logger reconfigures logging
    /// for the whole process, not just for that instance.
    /// </summary>
    public class Logger : SecureClient.Common.ILogger
    {
        #region "Global Variables"

        /// <summary>
        /// Supplies the level, archive limit, archive age and source-info flag read by the private
        /// constructor. It is public and assignable, so a different factory must be set before the
        /// first GetInstance call to take effect.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private const int StackFrameOfCallingMethod = 2;

        /// <summary>The source a sync job's total failure is logged under.</summary>
        public const string EX_SYNC_TOTAL_FAILURE = "EX_SYNC_TOTAL_FAILURE";
        /// <summary>
        /// Singleton handed out by GetInstance. It is rebuilt once, when a client code first
        /// becomes available.
        /// </summary>
        private static Logger _instance = null;
        /// <summary>
        /// Set after the per-client logger is built, so later GetInstance calls keep that logger
        /// even if ClientCode changes afterwards.
        /// </summary>
        private static bool _clientCodeSet;

        #endregion

        #region "Constructor & Factory Methods"
        public Logger(string filePath, string loggingLevel, int loggingFileArchiveLimit, int maxAgeOfArchiveInMinutes, bool loggingInfoRequiredAfterObfuscation)
        {
            try
            {
                // The path is assigned before the level is parsed. An unknown level string
                // therefore leaves CLog pointed at the new path while the size, age and
                // source-info settings keep their earlier values.
                CLog.FilePathToLog = filePath;

                CLog.LevelToLog = GetLoggingLevel(loggingLevel);

                // Zero or negative values skip the assignment and keep whatever limit CLog already
                // holds; the archive age below follows the same rule.
                if (loggingFileArchiveLimit > 0)
                    CLog.MaxLogSizeInBytes = loggingFileArchiveLimit;

                if(maxAgeOfArchiveInMinutes > 0)
                    CLog.MaxAgeOfLogFileArchivesInMinutes = maxAgeOfArchiveInMinutes;

                CLog.LogSourceCodeInfo = loggingInfoRequiredAfterObfuscation;
            }
            catch (TypeInitializationException ex)
            {
                // Both handlers wrap the failure in CCoreException with the same message. This
                // includes the CCoreException thrown by GetLoggingLevel for an invalid level, so
                // callers see a single exception type.
                throw new CCoreException(ex.Message, ex);
            }
            catch (Exception exc)
            {
                throw new CCoreException(exc.Message, exc);
            }
        }

        /// <summary>
        /// Default logger, used while no client code exists: the path comes from GetLoggingPath and
        /// the other settings from ConstantsFactory.
        /// </summary>
        private Logger() : this(GetLoggingPath())
        {

        }

        /// <summary>
        /// Calls GetConstants once per setting, four times in all, and forwards the results to the
        /// public constructor.
        /// </summary>
        private Logger(string loggingFilePath) 
            : this(loggingFilePath, ConstantsFactory.GetConstants().LOGGING_LEVEL, ConstantsFactory.GetConstants().LOGGING_FILE_ARCHIVE_LIMIT, ConstantsFactory.GetConstants().MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES, ConstantsFactory.GetConstants().Logging_Info_Required_After_Obfuscation)
        {
        }

        public static SecureClient.Common.ILogger GetInstance()
        {
            // There are three cases. With no client code and no instance, the default logger is
            // built. With a client code and either no instance or only the default one, a
            // per-client logger is built. Anything else returns the existing instance unchanged.
            if (_instance == null  && String.IsNullOrEmpty(CHelperMethods.ClientCode))
                _instance = new Logger();
            else if (!String.IsNullOrEmpty(CHelperMethods.ClientCode) && (_instance == null  || _clientCodeSet == false))
            {
                // Example: BaseDirectory C:\App\ and ClientCode ACME give C:\App\logs\ACME, and
                // the file becomes C:\App\logs\ACME\log.txt.
                var clientLogDirectory = System.AppDomain.CurrentDomain.BaseDirectory + @"logs\" + CHelperMethods.ClientCode;
                // Does nothing if the folder already exists; it ensures the folder is in place
                // before CLog is pointed at a file inside it.
                Directory.CreateDirectory(clientLogDirectory);
                _instance = new Logger(clientLogDirectory + @"\log.txt");
                _clientCodeSet = true;
            }

            return _instance;
        }

        /// <summary>
        /// A non-empty AppSettings value named LoggingPath wins. Any failure while reading
        /// configuration is swallowed and treated like a missing value.
        /// </summary>
        public static string GetLoggingPath()
        {

            string loggingPath = null;

            try
            {
                loggingPath = ConfigurationManager.AppSettings["LoggingPath"];
            }
            catch
            {
                //No Action In Exception, Since Will Be Set By Default
            }

            if (string.IsNullOrEmpty(loggingPath) == false)
            {
                return loggingPath;
            }
            else
            {
                // Example: base C:\App\ClientUI\ gives C:\App\ClientUI\..\logs., which resolves to
                // the parent folder. Any other base, such as D:\Svc\, gives D:\Svc\logs.. The
                // match is case-sensitive and needs the trailing backslash.
                if (AppDomain.CurrentDomain.BaseDirectory.EndsWith("ClientUI\\"))
                {
                    loggingPath = AppDomain.CurrentDomain.BaseDirectory + @"..\logs.";
                }
                else
                {
                    loggingPath = AppDomain.CurrentDomain.BaseDirectory + @"logs.";
                }
            }

            return loggingPath;
        }

        #endregion

        #region "ILogger Interface Implementation"

        /// <summary>
        /// When omitted, the caller-info attributes fill memberName, sourceFilePath and
        /// sourceLineNumber with the calling member, file and line. Only ex.Message is written, at
        /// ERROR level.
        /// </summary>
        public bool LogException(Exception ex ,[CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            return LogError(ex.Message, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Writes the text as message : ex.Message, for example Sync failed : Timeout, at ERROR
        /// level.
        /// </summary>
        public bool LogException(string message, Exception ex, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            return LogError(string.Concat(message," : ", ex.Message), memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Each level method wraps WriteLog so that a write failure returns false instead of
        /// propagating. True means CLog.Write returned without throwing.
        /// </summary>
        public bool LogCriticalError(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog (errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.CRITICAL);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogError(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.ERROR);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogWarning(string warningMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(warningMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.WARNING);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogEvent(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.INFO);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogDebugEvent(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.DEBUG);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        

        /// <summary>
        /// The InCallingMethod variants take the same arguments and write at the same levels as
        /// their counterparts above.
        /// </summary>
        public bool LogCriticalErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.CRITICAL);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.ERROR);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogWarningInCallingMethod(string warningMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(warningMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.WARNING);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.INFO);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool LogDebugEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.DEBUG);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// These overloads take the source details explicitly, with the line number as an object,
        /// for callers that pass their own location instead of relying on caller-info attributes.
        /// </summary>
        public bool LogException(Exception ex, string memberName, string sourceFilePath, object sourceLineNumber)
        {
            return LogWithTextSource(ex.Message, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.ERROR);
        }

        public bool LogCriticalError(string errorMessage, string memberName, string sourceFilePath, object sourceLineNumber)
        {
            return LogWithTextSource(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.CRITICAL);
        }

        public bool LogEvent(string eventMessage, string memberName, string sourceFilePath, object sourceLineNumber)
        {
            return LogWithTextSource(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.INFO);
        }

        public bool LogDebugEvent(string eventMessage, string memberName, string sourceFilePath, object sourceLineNumber)
        {
            return LogWithTextSource(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.DEBUG);
        }

        public bool LogInfo(EMessageOrigin origin, string memberName, string eventMessage)
        {
            return LogWithTextSource(eventMessage, memberName, origin.ToString(), 0, CLog.LoggingLevels.INFO);
        }

        /// <summary>
        /// A null path becomes an empty string before WriteLog splits it, so a missing path still
        /// produces an entry.
        /// </summary>
        private bool LogWithTextSource(string message, string memberName, string sourceFilePath, object sourceLineNumber,
            CLog.LoggingLevels loggingLevel)
        {
            try
            {
                WriteLog(message, memberName, sourceFilePath ?? string.Empty, sourceLineNumber, loggingLevel);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion "ILogger Interface Implementation"

        /// <summary>
        /// Matching is exact and case-sensitive, so info or Info is rejected. Any value other than
        /// these five names, including null, throws CCoreException with EC_INVALID_CONFIGURATION.
        /// </summary>
        private static CLog.LoggingLevels GetLoggingLevel(string loggingLevel)
        {
            if (loggingLevel == "CRITICAL")
                return CLog.LoggingLevels.CRITICAL;
            else if (loggingLevel == "ERROR")
                return CLog.LoggingLevels.ERROR;
            else if (loggingLevel == "WARNING")
                return CLog.LoggingLevels.WARNING;
            else if (loggingLevel == "INFO")
                return CLog.LoggingLevels.INFO;
            else if (loggingLevel == "DEBUG")
                return CLog.LoggingLevels.DEBUG;
            else
                throw new CCoreException(EErrorCodes.EC_INVALID_CONFIGURATION);
        }

        private void WriteLog(string message, string memberName, string sourceFilePath, object sourceLineNumber,
            CLog.LoggingLevels loggingLevel)
        {
            // Keeps the last three backslash-separated segments. Example:
            // C:\src\SecureClientCore\Logging\Logger.cs splits into five parts, and Skip(2) leaves
            // SecureClientCore\Logging\Logger.cs. With three or fewer parts the skip count is zero
            // or negative, so the whole path is kept.
            var sourceFileInfoList =sourceFilePath.Split('\\').ToList();
            // Every entry, at any level, begins with the word Exception, followed by the method
            // name, source file and line number on separate lines.
            string consoleMessage = String.Format(CultureInfo.CurrentCulture, @"Exception {0}{1}Method Name: {2}{1}Source File: {3}{1}Line No: {4}",
                message, 
                Environment.NewLine, 
                memberName, 
                string.Join(@"\", sourceFileInfoList.Skip(sourceFileInfoList.Count - 3).ToArray()), 
                sourceLineNumber);

            // LoggerMethods.LOG_FILE is cast to int to select the log-file output for CLog.Write.
            CLog.Write(loggingLevel, consoleMessage, (int)CLog.LoggerMethods.LOG_FILE);
        }
    }
}
