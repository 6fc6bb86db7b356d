using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using SecureClientCore.FileStorage;
using SecureClientCore.Utility;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    public abstract partial class DatabaseMigrationCommon
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private readonly bool _creationRequired;
        private readonly string _sqliteConnectionString;
        private string _databaseFullPath;

        protected DatabaseMigrationCommon(string databaseFolder, string sqliteDatabase)
        {
            _databaseFullPath = databaseFolder + sqliteDatabase;

            _sqliteConnectionString = SqliteManager.BuildConnectionString(databaseFolder + sqliteDatabase);

            _creationRequired = false;

            if (!File.Exists(databaseFolder + sqliteDatabase))
            {
                _creationRequired = true;

                string directoryName = Path.GetDirectoryName(databaseFolder + sqliteDatabase);

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
            }
            else if (GetDatabaseFileSize(_databaseFullPath) == 0)
            {
                Logger.GetInstance().LogCriticalError("The database file exists but its size is 0 : " + _databaseFullPath,
                    "DatabaseMigrationCommon.cs", "DatabaseMigrationCommon", 179);

                Logger.GetInstance().LogEvent("Deleting the database file : " + _databaseFullPath,
                    "DatabaseMigrationCommon.cs", "DatabaseMigrationCommon", 139);

                DeleteFile(_databaseFullPath);

                Logger.GetInstance().LogEvent("Creation of database file : ",
                    "DatabaseMigrationCommon.cs", "DatabaseMigrationCommon", 173);

                _creationRequired = true;
            }
        }

        protected bool CreationRequired { get => _creationRequired; }
        protected string SqliteConnectionString { get => _sqliteConnectionString; }
        protected string DatabaseFullPath { get => _databaseFullPath; }

        public abstract bool Create();
        public abstract void Migrate(string suffix = null);

        public static bool RunCommand(object threadLock, string connectionString, string command, List<KeyValuePair<string, object>> parameters = null)
        {
            lock (threadLock)
            {

                bool success = true;

                try
                {
                    using (SQLiteConnection sqliteConnection = new SQLiteConnection(connectionString))
                    {
                        sqliteConnection.Open();

                        Logger.GetInstance().LogEvent("Executing this command", "DatabaseMigrationCommon.cs", "ExecuteCommand", 78);

                        using (SQLiteCommand sqliteCommand = sqliteConnection.CreateCommand())
                        {
                            sqliteCommand.CommandText = command;
                            if (parameters != null)
                            {
                                parameters.ForEach(a => sqliteCommand.Parameters.AddWithValue(a.Key, a.Value));
                            }

                            sqliteCommand.ExecuteNonQuery();
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    Logger.GetInstance().LogCriticalError("SQLiteException: " + ex.Message, "DatabaseMigrationCommon.cs", "ExecuteCommand", 195);
                    Logger.GetInstance().LogEvent("Command: " + command, "DatabaseMigrationCommon.cs", "ExecuteCommand", 191);
                    success = false;
                }
                catch (CCoreException ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "DatabaseMigrationCommon.cs", "ExecuteCommand", 62);
                    success = false;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError("Exception: " + ex.Message, "DatabaseMigrationCommon.cs", "ExecuteCommand", 493);
                    Logger.GetInstance().LogEvent("Command: " + command, "DatabaseMigrationCommon.cs", "ExecuteCommand", 237);
                    success = false;
                }

                return success;
            }
        }

        public static bool RunCreateCommandWithRetry(object threadLock, string connectionString, string command, string databaseFullPath, List<KeyValuePair<string, object>> parameters = null)
        {
            var success = false;
            var attempts = 0;
            // Track database file size to spot deletion/recreation
            long fileSize = 0;

            while ((success == false || fileSize == 0) && attempts < ConstantsFactory.GetConstants().DB_MAX_RETRIES)
            {
                if (attempts > 0)
                {
                    System.Threading.Thread.Sleep(ConstantsFactory.GetConstants().DB_PAUSING_TIME);

                    Logger.GetInstance().LogEvent("The database file : " + databaseFullPath + " does not exist anymore.", "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 753);
                    Logger.GetInstance().LogEvent($"Attempt {attempts} to create local database file", "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 36);

                    if (fileSize == 0)
                    {
                        Logger.GetInstance().LogCriticalError("The database file is empty : " + databaseFullPath, "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 754);
                        Logger.GetInstance().LogEvent("Deleting the database file : " + databaseFullPath, "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 9);
                        DeleteFile(databaseFullPath);
                    }
                }

                Logger.GetInstance().LogEvent("Creating local database file : " + databaseFullPath, "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 494);

                // Attempt to create the tables
                success = RunCommand(threadLock, connectionString, command);

                // Database size after attempt to create the tables
                fileSize = GetDatabaseFileSize(databaseFullPath);

                Logger.GetInstance().LogEvent($"Database file size {fileSize} for local database file : {databaseFullPath}", "DatabaseMigrationCommon.cs", "RunCreateCommandWithRetry", 37);

                attempts = attempts + 1;
            }
            return success;
        }
        private static long GetDatabaseFileSize(string filePath)
        {
            try
            {
                var fileSize = new System.IO.FileInfo(filePath);
                return fileSize.Length;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError("Couldn't not get size of the DatabaseFile at : " + filePath + ": " + ex.Message, "DatabaseMigrationCommon", "GetDatabaseFileSize", 812);
                return -1;
            }
        }

        /// <summary>
        /// Logs every process that holds a lock on a file.
        /// </summary>
        /// <param name="filePath">The file to check.</param>
        private static void LogProcessesLockingFile(string filePath)
        {
            FileLockInfo.GetLockingProcesses(filePath).ForEach(p => Logger.GetInstance().LogCriticalError($"FileLocked: {filePath} reason for lock : {p}", "DatabaseMigrationCommon", "LogProcessesLockingFile", 811));
        }
    }
}
