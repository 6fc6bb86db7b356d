/*
 * Keeps per-keycode exam session records in the local SQLite database: the deletion flag, the
 * picked-files XML, the list of sessions due a central state check and removal of audio chunks for
 * finished exams, along with local user login queries. Most methods build a parameterised
 * SQLiteCommand from a stored script and hand it to the shared helpers that run it.
 * GetFilesListXml instead runs its reader directly on the shared _conn, holding
 * DataBase._threadLocker. InitialiseDb chooses the database folder from a suffix, migrates that
 * database under the same lock and then opens _conn; Dispose closes it.
 */
using Newtonsoft.Json;
using SecureClientCore.ApplicationBootstrapper;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Model.Html;
using Surpass.Common.Model.Core.Snapshot;
using Surpass.Common.Utility.Parsing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Xml;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Encryption;
using SecureInitialRun;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        public void SetCanBeDeleted(string keycode, bool value)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            SQLiteParameter pk = new SQLiteParameter("@p_keycode", System.Data.DbType.String),
                            pFetched = new SQLiteParameter("@p_value", System.Data.DbType.Boolean);

            pk.Value = keycode;
            pFetched.Value = value;

            cmd.CommandText = Properties.DataScripts.setCanBeDeleted;

            cmd.Parameters.Add(pk);
            cmd.Parameters.Add(pFetched);

            CallSqlCommand(cmd);
        }

        /// <summary>
        /// Returns the keycodes of one page of sessions, with skip and take passed to the script as
        /// paging values. If the query throws, the error is logged and an empty list is returned,
        /// so callers cannot tell a failure from an empty page.
        /// </summary>
        public List<string> GetExamSessionsToCheckCentralState(int skip, int take)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            SQLiteParameter pSkip = new SQLiteParameter("@p_skip", System.Data.DbType.Int32),
                            pTake = new SQLiteParameter("@p_take", System.Data.DbType.Int32);
            SQLiteParameter pDateForNullExamDateTime = new SQLiteParameter("@p_nullDate", System.Data.DbType.DateTime);

            pSkip.Value = skip;
            pTake.Value = take;
            // DateTime.Today is the local date at midnight, whereas UpdateUserLastLoginDate stores
            // UTC time.
            pDateForNullExamDateTime.Value = DateTime.Today;

            cmd.CommandText = Properties.DataScripts.getExamsToCheckCentralState;

            cmd.Parameters.Add(pSkip);
            cmd.Parameters.Add(pTake);
            cmd.Parameters.Add(pDateForNullExamDateTime);

            DataTable examsTable = null;

            try
            {
                examsTable = CallSqlCommandDataTable(cmd);
            }
            catch (Exception ex)
            {
                examsTable = new DataTable();
                _logger.LogCriticalError("Exception Message : " + ex.Message, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);
            }

            List<string> keyCodeList = new List<string>();

            foreach (DataRow row in examsTable.Rows)
            {
                keyCodeList.Add(row["keycode"].ToString());
            }

            return keyCodeList;
        }        

        /// <summary>
        /// Returns the PickedFile_XML value for the keycode, or null if no row matches. If several
        /// rows come back, the loop keeps overwriting the result, so the last row read wins.
        /// </summary>
        public string GetFilesListXml(string keyCode)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            SQLiteParameter pKeyCode = new SQLiteParameter("@p_keycode", System.Data.DbType.String)
            {
                Value = keyCode
            };

            // The reader runs directly on the shared _conn rather than through a helper, so the
            // lock keeps other users of _threadLocker off the connection while it is opened and
            // read.
            lock (DataBase._threadLocker)
            {
                string result = null;
                try
                {
                    cmd.CommandText = Properties.DataScripts.getFilesListXml;
                    cmd.Parameters.Add(pKeyCode);

                    // The connection can be closed here, either by CloseDBConnection or before
                    // first use, so it is reopened on demand.
                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }
                        
                    cmd.Connection = _conn;

                    using (SQLiteDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleResult))
                    {
                        while (reader.Read())
                        {
                            result = (string)reader["PickedFile_XML"];
                        }

                        reader.Close();
                    }

                    return result;
                    }
                catch (SQLiteException sqex)
                {
                    string message = sqex.Message;
                    if (sqex.InnerException != null)
                    {
                        message += sqex.InnerException.Message;
                    }
                    Logger.GetInstance().LogCriticalError("There was a SQL Error when handling a SQL command. Error description:" + message, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);
                    throw new Core.CCoreException(EErrorCodes.COMMAND_EXECUTION_DB_ERROR);

                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message += ex.InnerException.Message;
                    }
                    Logger.GetInstance().LogCriticalError("There was a General Error when handling a SQL command. Error description:" + message, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);
                    throw new Core.CCoreException(EErrorCodes.COMMAND_EXECUTION_DB_ERROR);
                }
                finally
                {
                    // Disposes the command on every path, including the early return inside the
                    // try block; the shared connection stays open.
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Passes on the value returned by CallSqlCommand, with NULL_VALUE given as that helper's
        /// error code.
        /// </summary>
        public int SetFilesListXml(string keyCode, string filesListXml)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.updateFilesListXml;

            SQLiteParameter pKeyCode = new SQLiteParameter("@p_keycode", System.Data.DbType.String)
            {
                Value = keyCode
            };

            SQLiteParameter pFilesListXml = new SQLiteParameter("@p_filesListXml", System.Data.DbType.String)
            {
                Value = filesListXml
            };

            cmd.Parameters.Add(pKeyCode);
            cmd.Parameters.Add(pFilesListXml);

            return CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }

        #region USER MANAGEMENT SCREEN QUERIES
        /// <summary>
        /// Returns the single string value that the admin console password script selects for this
        /// login.
        /// </summary>
        public string GetUserPassword(string user)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            SQLiteParameter pUser = new SQLiteParameter("@p_userlogin", System.Data.DbType.String);

            pUser.Value = user;

            cmd.CommandText = Properties.DataScripts.adminConsoleGetUserPassword;
            cmd.Parameters.Add(pUser);

            return CallSqlCommandSingleString(cmd);
        }

        public void DeleteUserByLogin(string userLogin)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            SQLiteParameter pUser = new SQLiteParameter("@p_userLogin", System.Data.DbType.String);

            pUser.Value = userLogin;

            cmd.CommandText = Properties.DataScripts.deleteUserByUserName;
            cmd.Parameters.Add(pUser);

            CallSqlCommandSingleString(cmd);
        }

        public void UpdateUserLastLoginDate(string userLogin)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            SQLiteParameter pUser = new SQLiteParameter("@p_userLogin", System.Data.DbType.String);
            SQLiteParameter pDate = new SQLiteParameter("@p_currentUtcTime", System.Data.DbType.DateTime);

            pUser.Value = userLogin;
            pDate.Value = DateTime.UtcNow;

            cmd.CommandText = Properties.DataScripts.updateUserLastLoginDate;
            cmd.Parameters.Add(pUser);
            cmd.Parameters.Add(pDate);

            CallSqlCommandSingleString(cmd);
        }


        #endregion

        /// <summary>
        /// Does nothing unless the exam is in the Finished state. Otherwise it reads the session
        /// number from the first row of the first table that GetExamsXml returns.
        /// </summary>
        public void RemoveAudioChunksByKeycode(string keycode)
        {
            if (GetExamState(keycode) != EExamstates.Finished) return;

            DataSet dsExams;
            GetExamsXml(keycode, out dsExams);

            // Get exam session id and remove audio chunks if exist
            XmlDocument xmlExamSession = new XmlDocument();
            xmlExamSession.LoadXml((string)dsExams.Tables[0].Rows[0]["Exam_Session_XML"]);
            // For example, a stored XML of <Exam><EXAMSESSIONNUMBER>42</EXAMSESSIONNUMBER></Exam>
            // gives 42, which is then passed to RemoveAudioChunksByExamSessionId.
            int examsessionid = System.Convert.ToInt32(xmlExamSession.SelectSingleNode("/Exam/EXAMSESSIONNUMBER").InnerText);
            RemoveAudioChunksByExamSessionId(examsessionid);
        }

        /// <summary>
        /// Uses the standard dispose pattern: it closes the connection through Dispose(true) and
        /// then suppresses finalisation.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the database folder from the application base directory, adding a trailing
        /// backslash if one is missing. For example, C:\App with suffix "abc" becomes
        /// C:\App\database\abc, while an empty or null suffix leaves C:\App\.
        /// </summary>
        protected override void InitialiseDb(string suffix)
        {
            string dbFilePath = AppDomain.CurrentDomain.BaseDirectory;
            if (!dbFilePath.EndsWith(@"\"))
            {
                dbFilePath += (@"\");
            }

            if (!string.IsNullOrEmpty(suffix))
            {
                dbFilePath += string.Format(@"database\{0}", suffix);
            }

            // An existing connection is kept if the suffix is empty or the connection string
            // already contains that suffix as a folder. Any other suffix closes the old connection
            // before a new one is built.
            if (_conn != null)
            {
                if (suffix == string.Empty || _conn.ConnectionString.Contains(@"\" + suffix + @"\"))
                {
                    return;
                }
                else
                {
                    CloseDBConnection();
                }
            }

            try
            {
                // Migration runs before the connection string is built and the connection opened.
                // Migrate logs CCoreException and returns, so a failed migration still lets the
                // database be opened.
                Migrate(suffix, dbFilePath);

                _connectionString = SqliteManager.BuildConnectionString(dbFilePath + ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH);
                _conn = new SQLiteConnection(_connectionString);

                Logger.GetInstance().LogDebugEvent("Local DB will be accessed in the path: ", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, MethodBase.GetCurrentMethod().ReflectedType.Name);
                _conn.Open();

                Logger.GetInstance().LogDebugEvent("Local DB is now providing access via: ", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, MethodBase.GetCurrentMethod().ReflectedType.Name);
            }
            catch (SQLiteException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, MethodBase.GetCurrentMethod().ReflectedType.Namespace, MethodBase.GetCurrentMethod().ReflectedType.Name);
            }
        }
        
        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. With disposing false, only the flag
        /// is set and the connection is left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                CloseDBConnection();
            }

            _disposed = true;
        }

        /// <summary>
        /// Closes the connection but keeps the object in _conn, so InitialiseDb still sees a
        /// non-null connection on its next call.
        /// </summary>
        private void CloseDBConnection()
        {
            if (_conn != null && _conn.State != ConnectionState.Closed)
            {
                _conn.Close();
            }
        }

        private void Migrate(string suffix, string dbFilePath)
        {
            try
            {
                // The same _threadLocker is also passed to the migration object. C# locks are
                // re-entrant, so that object can lock it again on this thread without deadlocking.
                lock (DataBase._threadLocker)
                {
                    var dbMigration = new DatabaseQueriesMigration(DataBase._threadLocker, dbFilePath, ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH);
                    dbMigration.Migrate(suffix);
                }
            }
            catch (Core.CCoreException cex)
            {
                Logger.GetInstance().LogCriticalError("Unable to migrate DataBase: " + cex.Message, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Namespace, System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name);
                return;
            }
        }

        private string GetEncryptionPasswordForLocalData()
        {
            return "<LOCAL_DATA_ENCRYPTION_PASSWORD>";
        }
    }
}
