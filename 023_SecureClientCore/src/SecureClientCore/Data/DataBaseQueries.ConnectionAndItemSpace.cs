/*
 * Manages the SQLite connection for a per-suffix database folder and reads item-space data through
 * it. InitialiseDb builds the folder path under the application base directory, runs a migration
 * under the shared _threadLocker lock, then opens _conn; Dispose and CloseConnection close it
 * again. The IData item-space queries each take the same lock, reopen _conn if it was closed, bind
 * named parameters to a script from DataScripts, and turn any SQLiteException into a logged
 * CCoreException. RemoveAudioChunksByKeycode reads a recording threshold from a submitted exam's
 * XML and passes it to RemoveAudioChunks.
 */
using ZALNOLIA.Surpass.SecureClient.Constants;
using Easy.MessageHub;
using SecureClientCore.Utility;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;

using System.Security;
using System.Xml;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Acts only when the exam state is Exam_Submitted; for any other state nothing is removed
        /// and RemoveAudioChunks is not called.
        /// </summary>
        public void RemoveAudioChunksByKeycode(string keycode)
        {
            int threshold = 0;

            if (GetExamState(keycode) == (int)EExamStates.Exam_Submitted)
            {
                DataSet strDataSet;

                GetExamsXml(keycode, out strDataSet);
                // Assumes GetExamsXml returns at least one row, with the exam XML as a string in
                // column 11 of the first row.
                var strXml = (string)strDataSet.Tables[0].Rows[0].ItemArray[11];
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXml);
                // The XML must contain /Datapacket/RecordingProcess with integer text; for example
                // "3" yields a threshold of 3, which is passed straight to RemoveAudioChunks.
                threshold = Convert.ToInt32(xmlDoc.SelectSingleNode("/Datapacket/RecordingProcess").InnerText);
                RemoveAudioChunks(threshold);
            }
        }

        /// <summary>
        /// Runs the cleanup through Dispose(true) and then suppresses finalization, because the
        /// connection has already been closed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Keeps the current connection when no suffix is given or when its connection string
        /// already contains the suffix as a folder segment, so repeated calls with the same suffix
        /// don't reopen the database; otherwise the old connection is closed and a new one is
        /// opened.
        /// </summary>
        protected override void InitialiseDb(string suffix)
        {
            // For example, suffix "A" matches a connection string containing "\A\", and an empty
            // suffix reuses whatever connection is already open.
            if (_conn != null && (suffix == string.Empty || _conn.ConnectionString.Contains("\\" + suffix + "\\")))
                return;
            CloseConnection();
            var startupPath = AppDomain.CurrentDomain.BaseDirectory;

            var constants = ConstantsFactory.GetConstants();

            // The trailing separator makes the suffix folder and LOCAL_DATABASE_PATH append as new
            // path segments instead of joining onto the last folder name.
            if (!startupPath.EndsWith("\\"))
            {
                startupPath += "\\";
            }

            // DbPaths.DatabaseSuffix is used as a format string that takes the suffix; the added
            // backslash keeps the later concatenation with LOCAL_DATABASE_PATH a valid path.
            if (!string.IsNullOrEmpty(suffix))
                startupPath += string.Format(DbPaths.DatabaseSuffix + "\\", suffix);

            try
            {
                // The migration for this suffix runs before any connection to the new path is
                // built or opened.
                InitFileLoggerDirectory(suffix, startupPath);

                Logger.GetInstance().LogDebugEvent("SQLiteConnection Is Going To be Build",
                                                    nameof(DataBaseQueries),
                                                    nameof(InitialiseDb),
                                                    System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());

                _connectionString =
                SqliteManager.BuildConnectionString(startupPath + constants.LOCAL_DATABASE_PATH);

                Logger.GetInstance().LogDebugEvent("SQLiteConnection Running",
                                                    nameof(DataBaseQueries),
                                                    nameof(InitialiseDb),
                                                    System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());

                _conn = new SQLiteConnection(_connectionString);

                _conn.Open();

                return;
            }
            catch (SQLiteException e)
            {
                // An SQLiteException from building or opening the connection is only logged as
                // critical and not rethrown, so the method returns normally.
                Logger.GetInstance().LogCriticalError(e.Message,
                                                       nameof(DataBaseQueries),
                                                        nameof(InitialiseDb),
                                                        System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());
            }

        }
        /// <summary>
        /// Does its work once: after the first call with disposing true, _disposed stops further
        /// work, and a call with disposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
                return;

            CloseConnection();

            _disposed = true;
        }




        /// <summary>
        /// Does nothing when there is no connection or it is already closed, so InitialiseDb and
        /// Dispose can both call it whatever the current state.
        /// </summary>
        private void CloseConnection()
        {
            if (_conn == null || _conn.State == ConnectionState.Closed)
                return;

            _conn.Close();
        }

        /// <summary>
        /// Runs a DatabaseQueriesMigration for the suffix under _threadLocker, so it can't overlap
        /// the item-space queries. Only CCoreException is caught and logged; any other exception
        /// passes up through InitialiseDb, which catches only SQLiteException.
        /// </summary>
        private void InitFileLoggerDirectory(string suffix, string startupPath)
        {
            try
            {
                lock (_threadLocker)
                {
                    new DatabaseQueriesMigration(_threadLocker, startupPath,
                        ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH).Migrate(suffix);
                }
            }
            catch (CCoreException ex)
            {
                // The logged method name has the suffix appended, so each failure names the folder
                // it concerned.
                Logger.GetInstance().LogCriticalError($"Directory.CreateDirectory failed: {ex.Message}", nameof(DataBaseQueries),
                                                         nameof(InitFileLoggerDirectory) + suffix,
                                                            System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());
            }

        }

        private string GetFileDirectory()
        {

            return DatabasePath;
        }
        private void CreateRootDatabaseDirectoryIfRequired(string suffix)
        {

            // Builds the base directory plus a backslash plus the suffix, then creates that folder
            // and a Recorder folder inside it; the Directory.Exists checks mean repeated calls
            // create nothing new.
            string migratedDirectory = AppDomain.CurrentDomain.BaseDirectory + string.Format("\\{0}", suffix);
            string fileDirectory = AppDomain.CurrentDomain.BaseDirectory + ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH;

            if (!Directory.Exists(migratedDirectory))
            {
                Directory.CreateDirectory(migratedDirectory);
            }

            //will create folder in migrated database base folder location
            if (!Directory.Exists(migratedDirectory + "\\Recorder"))
                Directory.CreateDirectory(migratedDirectory + "\\Recorder");

        }


        /// <summary>
        /// Returns the single value of the retrieveItem script as a byte array. The lock makes
        /// threads take turns using the shared _conn. When the query returns no row, ExecuteScalar
        /// gives null and the method returns null.
        /// </summary>
        byte[] IData.GetItemSpaceBuffer(string path, int node, object imsPath)
        {
            lock (_threadLocker)
            {

                byte[] r;
                using (var command = new SQLiteCommand())
                {

                    try
                    {
                        command.CommandText = DataScripts.retrieveItem;
                        SQLiteParameter _path =
                         new SQLiteParameter("path", DbType.String);
                        command.Parameters.Add(_path);

                        _path.Value = path;

                        SQLiteParameter _node =
                        new SQLiteParameter("node", DbType.Int32);
                        command.Parameters.Add(_node);
                        _node.Value = node;


                        SQLiteParameter _imspath =
                            new SQLiteParameter("imspath", DbType.Object);
                        command.Parameters.Add(_imspath);
                        _imspath.Value = imsPath;


                        // Reopens the shared connection if it was closed, for example by
                        // CloseConnection; this relies on InitialiseDb having already created
                        // _conn.
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();
                        command.Connection = _conn;
                        //Execute  sql
                        r = (byte[])command.ExecuteScalar();

                    }
                    catch (SQLiteException ex)
                    {
                        // Inner exception text is appended directly to the message for the log,
                        // and the caller only receives a CCoreException with
                        // ItemSpaceInfoQueryError, without the SQLite detail.
                        string msg = ex.Message;
                        if (ex.InnerException != null)
                            msg += ex.InnerException.Message;
                        Logger.GetInstance().LogCriticalError($"{DataBaseError.QueryFailed + msg}", nameof(DataBaseQueries),
                                                        nameof(IData.GetItemSpaceBuffer),
                                                        System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());
                        throw new CCoreException(EErrorCodes.ItemSpaceInfoQueryError);
                    }
                }
                return r;
            }
        }


        /// <summary>
        /// Reads the first column of the first row from the getItemSpaceBuffer script and wraps it
        /// in a SecureString through DpApiEncryption.ToSecureString; returns null when there is no
        /// row or the value is NULL.
        /// </summary>
        SecureString IData.GetItemSpacePath(string itemspaceid, int nodeid, string xpath)
        {

            lock (_threadLocker)
            {

                SecureString r = null;
                using (var command = new SQLiteCommand())
                {

                    try
                    {
                        command.CommandText = DataScripts.getItemSpaceBuffer;
                        SQLiteParameter _path =
                        new SQLiteParameter("itemspaceid", DbType.String);
                        command.Parameters.Add(_path);

                        _path.Value = itemspaceid;

                        SQLiteParameter _node =
                        new SQLiteParameter("nodeid", DbType.Int32);
                        command.Parameters.Add(_node);
                        _node.Value = nodeid;

                        SQLiteParameter _xpath = new SQLiteParameter("xpath", DbType.Object);
                        command.Parameters.Add(_xpath);

                        // A null or empty xpath is bound as SQL NULL rather than as an empty
                        // string.
                        if (string.IsNullOrEmpty(xpath))
                            _xpath.Value = DBNull.Value;
                        else
                            _xpath.Value = xpath;


                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();
                        command.Connection = _conn;

                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                var result = reader[0];

                                if (result != DBNull.Value)
                                        r = new Surpass.Common.Encryption.DpApiEncryption().ToSecureString((string)result);
                            }
                        }


                    }
                    catch (SQLiteException ex)
                    {
                        string msg = ex.Message;
                        if (ex.InnerException != null)
                            msg += ex.InnerException.Message;
                        Logger.GetInstance().LogCriticalError($"{DataBaseError.QueryFailed + msg}", nameof(DataBaseQueries),
                                                        nameof(IData.GetItemSpacePath),
                                                        System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());
                        throw new CCoreException(EErrorCodes.ItemSpaceInfoQueryError);
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Returns -1 when the query yields no row; SQLite failures are logged and rethrown as
        /// CCoreException with SQLiteQueryFailure.
        /// </summary>
        int IData.GetContentIdForItemSpace(string path, int node, object imsPath)
        {
            int contentIdresult = -1;
            lock (_threadLocker)
            {
                SQLiteDataReader reader = null;

                using (var command = new SQLiteCommand())
                {
                    try
                    {
                        command.CommandText = DataScripts.getItemContentId;
                        SQLiteParameter _path = new SQLiteParameter("path", DbType.String);
                        command.Parameters.Add(_path);
                        SQLiteParameter _imspath = new SQLiteParameter("imspath", DbType.Object);
                        command.Parameters.Add(_imspath);
                        // Each parameter carries its own name, so _node still binds to node even
                        // though it is added to the collection after the other two have their
                        // values set.
                        SQLiteParameter _node = new SQLiteParameter("node", DbType.Int32);

                        _path.Value = path;
                        _imspath.Value = imsPath;
                        _node.Value = node;

                        command.Parameters.Add(_node);

                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        command.Connection = _conn;

                        // SingleRow limits the reader to at most one row, so the loop sets the
                        // result at most once, converting it with the current culture.
                        reader = command.ExecuteReader(CommandBehavior.SingleRow);

                        while (reader.Read())
                            contentIdresult = Convert.ToInt32(reader[0],
                                System.Globalization.CultureInfo.CurrentCulture);

                        reader.Close();

                    }
                    catch (SQLiteException ex)
                    {
                        string msg = ex.Message;
                        if (ex.InnerException != null)
                            msg += ex.InnerException.Message;
                        Logger.GetInstance().LogCriticalError($"{DataBaseError.QueryFailed + msg}",
                            nameof(DataBaseQueries),
                            nameof(IData.GetContentIdForItemSpace),
                            System.Reflection.MethodBase.GetCurrentMethod().TryGetLineNumber());
                        throw new CCoreException(EErrorCodes.SQLiteQueryFailure);
                    }
                    finally
                    {
                        // Closes and disposes the reader again in every case, covering the path
                        // where an exception skipped the earlier Close.
                        if (reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
            }
            return contentIdresult;
        }
    }
}
