/*
 * Copies the log path, logging level and exception flag from CConstants into CLog's static
 * settings, so logging follows configuration.
 */
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Configuration
{
    public class CConfigurationSetup
    {
        public static void DoSetup()
        {
            string loggingPath = CConstants.LOGGING_PATH;

            CLog.FilePathToLog = loggingPath;

            CLog.LevelToLog = CConstants.LOGGING_LEVEL;
            CLog.LogExceptions = CConstants.LOG_EXCEPTIONS;
        }       
    }
}
