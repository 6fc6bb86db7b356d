using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SecureClient.Common;
using SecureClientCore.Utility;
using ZALNOLIA.Utilities.Logging;

namespace SecureClientCore.Logging
{
    public class Logger : ILogger
    {
        private const int StackFrameOfCallingMethod = 2;

        /// <summary>
        /// Public and writable so the constants source can be replaced. It is read on every
        /// parameterless construction, so a replacement must be in place before GetInstance builds
        /// a default logger.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private static Logger _instance;
        /// <summary>
        /// Latches once a client-code path logger is built; from then on GetInstance only returns
        /// the existing instance.
        /// </summary>
        private static bool _clientCodeSet;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filePath">Path to the file to log to.</param>
        /// <param name="loggingLevel">Logging level.</param>
        /// <param name="loggingFileArchiveLimit">File limit for the archive.</param>
        /// <param name="maxAgeOfArchiveInMinutes">Max age of the archive.</param>
        /// <param name="loggingInfoRequiredAfterObfuscation">If info is required after obfuscation.</param>
        /// <exception cref="CCoreException">If pass in null, or throw after catching a <see cref="System.TypeInitializationException"/> or a general exception.</exception>
        public Logger(string filePath, string loggingLevel, int loggingFileArchiveLimit, int maxAgeOfArchiveInMinutes, bool loggingInfoRequiredAfterObfuscation)
        {
            // CLog is configured through static members, so every Logger constructed reconfigures
            // the shared sink for all existing instances, and the last one built wins.
            try
            {
                // The path is assigned before the level is decoded, so an unknown level string
                // leaves the new path in place while the constructor throws.
                CLog.FilePathToLog = filePath;
                CLog.LevelToLog = DecodeLoggingLevel(loggingLevel);

                // Zero or negative limits leave CLog's current value untouched, which may be the
                // value set by an earlier Logger rather than a default.
                if (loggingFileArchiveLimit > 0)
                {
                    // The archive limit is applied as the maximum log size in bytes.
                    CLog.MaxLogSizeInBytes = loggingFileArchiveLimit;
                }

                if (maxAgeOfArchiveInMinutes > 0)
                {
                    CLog.MaxAgeOfLogFileArchivesInMinutes = maxAgeOfArchiveInMinutes;
                }

                CLog.LogSourceCodeInfo = loggingInfoRequiredAfterObfuscation;
            }
            catch (TypeInitializationException ex)
            {
                // Raised when a static initializer, such as CLog's, fails on first access. Both
                // handlers wrap the original as the inner exception, so a CCoreException from
                // DecodeLoggingLevel ends up wrapped a second time.
                throw new CCoreException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                throw new CCoreException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Constructor. Calls the overridden Logger(string filePath).
        /// </summary>
        private Logger() : this(GetLoggingPath())
        {
        }

        /// <summary>
        /// Constructor. Gets constants from the constants file.
        /// </summary>
        /// <exception cref="CCoreException"></exception>
        private Logger(string filePath) : this(filePath, ConstantsFactory.GetConstants().LOGGING_LEVEL, ConstantsFactory.GetConstants().LOGGING_FILE_ARCHIVE_LIMIT, ConstantsFactory.GetConstants().MAX_AGE_OF_FILE_ARCHIVES_IN_MINUTES, ConstantsFactory.GetConstants().Logging_Info_Required_After_Obfuscation)
        {
        }

        /// <summary>
        /// Returns a instance of this class.
        /// 
        /// If the client code is not set and the _instance is set them return _instance without changing the file path.
        /// If the _instance is not set and hte client code is not set then create the path and instantiate an instance to be returned.
        /// If the client code is set the always return the _instance with the updated path.
        /// If the _instance is not set and the client code is set then create the path and instantiate an instance to be returned.
        /// </summary>
        /// <returns>ILogger intenrface.</returns>
        public static ILogger GetInstance()
        {
            // Until a non-empty client code is seen, every call checks for it again. The first
            // call that finds one replaces any default-path instance.
            if (!_clientCodeSet)
            {
                if (!string.IsNullOrEmpty(CHelperMethods.ClientCode))
                {
                    // The base directory and client code are joined as given. For example,
                    // "C:\App\" and "AB1" give "C:\App\AB1\Logging.txt".
                    _instance = new Logger(string.Format(@"{0}{1}\Logging.txt", AppDomain.CurrentDomain.BaseDirectory, CHelperMethods.ClientCode));
                    // This is set only after construction succeeds, so a failed client-path logger
                    // keeps the old instance and is retried on the next call. Once set, later
                    // changes to the client code are ignored.
                    _clientCodeSet = true;
                }
                else
                {
                    // Without a client code, the default-path logger is created once and reused.
                    if (_instance == null)
                    {
                        _instance = new Logger();
                    }
                }
            }
            else
            {
                if (_instance == null)
                {
                    _instance = new Logger();
                }
            }

            return _instance;
        }

        /// <summary>
        /// Gets the error logging path.
        /// </summary>
        /// <returns>The error logging path.</returns>
        public static string GetLoggingPath()
        {
            string filePath = null;
            try
            {
                // Any failure reading configuration is swallowed and falls through to the computed
                // default. The setting's value is used as the complete file path, not as a folder
                // to append to.
                filePath = ConfigurationManager.AppSettings["LoggingFolder"];
            }
            catch
            {
                // In the event that the logger cannot get the app settings, use a standard file
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }

            // EndsWith is case-sensitive here. "C:\App\Bin\" gives
            // "C:\App\Bin\..\Log\Logging.txt", while "bin\", or "Bin" without the trailing
            // backslash, uses the Log folder under the base directory.
            if (AppDomain.CurrentDomain.BaseDirectory.EndsWith(@"Bin\"))
            {
                filePath = AppDomain.CurrentDomain.BaseDirectory + @"..\Log\Logging.txt";
            }
            else
            {
                filePath = AppDomain.CurrentDomain.BaseDirectory + @"Log\Logging.txt";
            }

            return filePath;
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="ex">Exception to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogException(Exception ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // ex is dereferenced outside LogError's try, so a null exception throws instead of
            // returning false. Forwarding the caller info keeps the logged location at this
            // method's caller rather than at LogException.
            return LogError(ex.Message, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Logs an exception. Passes in a message and an exception. Concatenates the two together and passes it to the other Log method.
        /// </summary>
        /// <param name="message">A message to accompany the exception.</param>
        /// <param name="ex">Exception that happened.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogException(string message, Exception ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // For example, "Save failed" and an exception message "Disk full" become "Save failed:
            // Disk full". A null message yields ": Disk full".
            return LogError(message + ": " + ex.Message, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Logs a critical error.
        /// </summary>
        /// <param name="errorMessage">Error message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogCriticalError(string errorMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Any exception from formatting or writing is swallowed and reported only as false, so
            // callers never see logging failures.
            try
            {
                WriteErrorLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Critical);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="errorMessage">Error message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogError(string errorMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Error);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="warningMessage">Warning message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogWarning(string warningMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(warningMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Warning);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs an event.
        /// </summary>
        /// <param name="eventMessage">Event message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogEvent(string eventMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Information);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a debugging event.
        /// </summary>
        /// <param name="eventMessage">Debugging event message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogDebugEvent(string eventMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Debug);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a critical error but the calling method first that calls this method.
        /// </summary>
        /// <param name="errorMessage"> Critical error message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogCriticalErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The body matches LogCriticalError, so both write an identical entry for the same
            // caller. The same holds for each other InCallingMethod variant and its plain
            // counterpart.
            try
            {
                WriteErrorLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Critical);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs an error but the calling method first that calls this method.
        /// </summary>
        /// <param name="errorMessage">Error message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(errorMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Error);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a warning but the calling method first that calls this method.
        /// </summary>
        /// <param name="warningMessage">Warning message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogWarningInCallingMethod(string warningMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(warningMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Warning);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs an event but the calling method first that calls this method.
        /// </summary>
        /// <param name="eventMessage">Event message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Information);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a debugging event but the calling method first that calls this method.
        /// </summary>
        /// <param name="eventMessage">Debuggin event message to log.</param>
        /// <param name="memberName">Member that raised the exception. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceFilePath">Source file path. Defaulted by the compiler, no need to set.</param>
        /// <param name="sourceLineNumber">Source code line number. Defaulted by the compiler, no need to set.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LogDebugEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                WriteErrorLog(eventMessage, memberName, sourceFilePath, sourceLineNumber, CLog.LoggingLevels.Debug);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decdoes the logging level, matches the string to a defined instance of <Enum> LoggingLevels </Enum>.
        /// </summary>
        /// <param name="loggingLevel"> String that needs to match the <Enum> LoggingLevels </Enum>.</param>
        /// <returns> matched the <Enum> LoggingLevels </Enum>.</returns>
        /// <exception cref="CCoreException"> if the string cannot match a defined instance of <Enum> LoggingLevels </Enum>.
        /// </exception>
        private static CLog.LoggingLevels DecodeLoggingLevel(string loggingLevel)
        {
            // Matching is exact and case-sensitive. "Event" maps to Information, and "Information"
            // itself is not accepted.
            if (loggingLevel == "Critical") return CLog.LoggingLevels.Critical;
            if (loggingLevel == "Error") return CLog.LoggingLevels.Error;
            if (loggingLevel == "Warning") return CLog.LoggingLevels.Warning;
            if (loggingLevel == "Event") return CLog.LoggingLevels.Information;
            if (loggingLevel == "Debug") return CLog.LoggingLevels.Debug;
            // Any other value, including null or empty, throws CCoreException with
            // EErrorCodes.XmlfileNotFound.
            throw new CCoreException(EErrorCodes.XmlfileNotFound);
        }

        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="message">errorMessage.</param>
        /// <param name="memberName">memberName.</param>
        /// <param name="sourceFilePath">sourceFilePath.</param>
        /// <param name="sourceLineNumber">sourceLineNumber.</param>
        /// <param name="loggingLevel">loggingLevel.</param>
        private void WriteErrorLog(string message, string memberName, string sourceFilePath, int sourceLineNumber, CLog.LoggingLevels loggingLevel)
        {
            // Keeps only the last three backslash-separated segments of the caller's file path.
            // For example, "C:\src\App\Web\Foo.cs" splits into 5 parts and Skip(2) leaves
            // "App\Web\Foo.cs". With fewer than three parts Skip gets a negative count and keeps
            // the whole path. A null path throws here, and the public callers turn that into
            // false.
            var pathParts = sourceFilePath.Split('\\').ToList();
            string logMessage = string.Format(CultureInfo.CurrentCulture, @"{0}{1}{2}::{3} at line {4}", message, Environment.NewLine, memberName, string.Join("\\", pathParts.Skip(pathParts.Count - 3).ToArray()), sourceLineNumber);

            // Every public Log method reaches CLog through here with the same frame value.
            CLog.Write(loggingLevel, logMessage, StackFrameOfCallingMethod);
        }

    }
}
