/*
 * Sets up an encrypted SQLite database file on first use, as the base for concrete migrations. The
 * constructor decides once whether creation is needed: the file is missing, or it exists with zero
 * length, in which case it is deleted first. Subclasses implement Create and Migrate and read the
 * creation flag, connection string and path through protected properties.
 * RunCreateCommandWithRetry repeats RunCommand until the script succeeds and the file holds data,
 * deleting an empty file between attempts. RunCommand serializes each statement on a lock the
 * caller supplies and turns every exception into a logged false result.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public abstract partial class DatabaseMigrationCommon
    {
        /// <summary>
        /// Fixed once construction ends: true when the file was absent, or was found empty and
        /// deleted. Subclasses use it to decide whether the creation script runs.
        /// </summary>
        private readonly bool _creationRequired;
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly string _sqliteConnectionString;
        private string _databaseFullPath;

        protected DatabaseMigrationCommon(string databaseFolder, string sqliteDatabase)
        {
            // Folder and file name are joined by plain concatenation, so databaseFolder must end
            // with its own separator, or the name is glued onto the last folder segment.
            _databaseFullPath = databaseFolder + sqliteDatabase;

            _creationRequired = File.Exists(databaseFolder + sqliteDatabase) == false;

            _sqliteConnectionString = SqliteManager.BuildConnectionString((databaseFolder + sqliteDatabase));

            if (_creationRequired)
            {
                var databaseFolderPath = Path.GetDirectoryName((databaseFolder + sqliteDatabase));

                if (Directory.Exists(databaseFolderPath) == false)
                {
                    Directory.CreateDirectory(databaseFolderPath);
                }
            }
            else
            {
                // A zero-length file holds no schema, so it is deleted and treated as missing. If
                // the delete fails with an IOException, the locking processes are logged and the
                // flag is still set, so creation runs against the leftover file. A size of -1 from
                // a failed read does not match here and leaves the file treated as existing.
                if (GetFileSize(_databaseFullPath) == 0)
                {
                    Logger.GetInstance().LogCriticalError(" ERROR: The database size is 0! Deleting it now: " + _databaseFullPath, "DatabaseMigrationCommon", "DatabaseMigrationCommon", 0x119);

                    Logger.GetInstance().LogEvent("Creating database again: " + _databaseFullPath, "DatabaseMigrationCommon", "DatabaseMigrationCommon", 0x2C);

                    DeleteCurrentDatabase(_databaseFullPath);

                    Logger.GetInstance().LogEvent("Deleted successfully.", "DatabaseMigrationCommon", "DatabaseMigrationCommon", 0x79);

                    _creationRequired = true;
                }
            }
        }

        protected bool CreationRequired
        {
            get { return _creationRequired; }
        }

        protected string SqliteConnectionString
        {
            get { return _sqliteConnectionString; }
        }

        protected string DatabaseFullPath
        {
            get { return _databaseFullPath; }
        }

        /// <summary>
        /// Both subclasses make Migrate throw when Create returns false.
        /// </summary>
        public abstract bool Create();
        public abstract void Migrate(string suffix = null);

        /// <summary>
        /// Opens a fresh connection inside the lock for each statement, so callers sharing one lock
        /// object never run statements at the same time. Parameters are bound by name. Every
        /// exception is caught and the method returns false. The command text is logged for SQLite
        /// and general exceptions, but not for a CCoreException. The lock is reentrant, so a thread
        /// that already holds it can call in.
        /// </summary>
        public static bool RunCommand(object threadLock, string connectionString, string command, List<KeyValuePair<string, object>> parameters = null)
        {
            var statementSuccess = true;

            lock (threadLock)
            {
                try
                {
                    using (var sqliteConnection = new SQLiteConnection(connectionString))
                    {
                        sqliteConnection.Open();

                        Logger.GetInstance().LogEvent("Command successfully executed.", "DatabaseMigrationCommon", "RunCommand", 0x20);

                        using (var sqliteCommand = sqliteConnection.CreateCommand())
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
                catch (SQLiteException aex)
                {
                    Logger.GetInstance().LogCriticalError("Sqlite Exception: " + aex.Message,
                        "DatabaseMigrationCommon", "RunCommand", 0x7D);

                    Logger.GetInstance().LogEvent("Command: " + command,
                        "DatabaseMigrationCommon", "RunCommand", 0x15A);

                    statementSuccess = false;
                }
                catch (CCoreException ccoreEx)
                {
                    Logger.GetInstance().LogCriticalError(ccoreEx.Message,
                       "DatabaseMigrationCommon", "RunCommand", 0xD4);

                    statementSuccess = false;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(
                        "General Exception: " + ex.Message,
                        "DatabaseMigrationCommon", "RunCommand", 0x133);

                    Logger.GetInstance().LogEvent("Command: " + command,
                        "DatabaseMigrationCommon", "RunCommand", 0x1C);

                    statementSuccess = false;
                }
            }

            return statementSuccess;
        }

        /// <summary>
        /// Runs the script up to 10 times and stops once it succeeds and the file length is
        /// nonzero. For example, attempt one succeeds but the file reads 0 bytes, so attempt two
        /// waits 183 ms, deletes the file and reruns; if that leaves 8192 bytes, the loop ends with
        /// true. A -1 size counts as nonzero. The result reflects only the last command, not the
        /// size.
        /// </summary>
        public static bool RunCreateCommandWithRetry(object threadLock, string connectionString, string command, string databaseFullPath, List<KeyValuePair<string, object>> parameters = null)
        {
            var statementSuccess = false;
            var retry = 0;
            var fileSize = 0L;

            while (retry < 10 && (statementSuccess == false || fileSize == 0))
            {
                if (retry > 0)
                {
                    Thread.Sleep(183);

                    Logger.GetInstance().LogEvent("Retrying creation of " + databaseFullPath + " after FileSize <= 2048.", "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0x36C);

                    Logger.GetInstance().LogEvent("Sleeping : " + retry, "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0xE);

                    // When the command failed on a non-empty file, the script reruns on that same
                    // file without deleting it.
                    if (fileSize == 0)
                    {
                        Logger.GetInstance().LogCriticalError("Database file is empty: " + databaseFullPath, "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0x9B);

                        Logger.GetInstance().LogEvent("Deleting database before retrying: " + databaseFullPath, "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0x86);

                        DeleteCurrentDatabase(databaseFullPath);
                    }
                }

                Logger.GetInstance().LogEvent("Created database: " + databaseFullPath, "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0x27A);

                statementSuccess = RunCommand(threadLock, connectionString, command);

                fileSize = GetFileSize(databaseFullPath);

                Logger.GetInstance().LogEvent("File size is " + fileSize +
                                              " for specified database: " + databaseFullPath,
                    "DatabaseMigrationCommon", "RunCreateCommandWithRetry", 0xE1);

                retry += 1;
            }

            return statementSuccess;
        }

        /// <summary>
        /// Returns -1 instead of throwing, for example when the file cannot be found, so a read
        /// failure is distinguishable from an empty file.
        /// </summary>
        private static long GetFileSize(string file)
        {
            try
            {
                var fileInfo = new FileInfo(file);

                return fileInfo.Length;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError("Exception raised whilst trying to retrieve filesize for: "
                                                      + file + ". Exception was: " + ex.Message, "DatabaseMigrationCommon", "GetFileSize", 0x122);

                return -1;
            }
        }

        /// <summary>
        /// Only IOException is handled. Other exceptions, such as access denial, reach the caller.
        /// File.Delete does nothing when the file is absent.
        /// </summary>
        private static void DeleteCurrentDatabase(string databaseFullPath)
        {
            try
            {
                File.Delete(databaseFullPath);
            }
            catch (IOException)
            {
                LogLockingProcesses(databaseFullPath);
            }
        }

        private static void LogLockingProcesses(string file)
        {
            // Logs one critical entry per process reported, and nothing when the list is empty.
            foreach (var current in FileLockInfo.GetLockingProcesses(file))
            {
                Logger.GetInstance().LogCriticalError("Unable to delete " + file + ". Processes trying to hold lock: "
                                                      + current, "DatabaseMigrationCommon", "DeleteCurrentDatabase", 0x39E);
            }
        }
    }
}
