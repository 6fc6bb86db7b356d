/*
 * Reads and writes SQLite records for the battery test session keycode, exam content deletion,
 * exam flags, stored file-list XML and admin user data. Some methods work directly on the shared
 * _conn under _threadLocker: they open it if it is closed and let a CloseConnection reader close
 * it again. The others build a parameterised SQLiteCommand without a connection and pass it to the
 * CallSqlCommand helpers. DeleteExamItems ties several lookups together: for each content item of
 * a keycode that is not excluded, it removes the keycode link and sometimes the item, then clears
 * the download flag.
 */
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Reads only the first row and returns its SessionKeycode, or null when the query returns
        /// no rows.
        /// </summary>
        public string GetBatteryTestSessionCurrentKeycode()
        {
            // Serialises use of the shared _conn with the other locked methods, so one caller
            // cannot close the connection while another is still reading.
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand(DataScripts.getBatteryTestSessionCurrentKeycode, _conn))
                {
                    try
                    {
                        // An earlier CloseConnection reader may have left the connection closed,
                        // so it is reopened before the command runs.
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        using (var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection)) //Needs to be Closed as we may get data from outside of the data class
                        {
                            string result = null;
                            // Convert.ToString turns a DBNull column into an empty string, so null
                            // means no row while "" means a row whose keycode is null.
                            if (dataReader.Read())
                                result = Convert.ToString(dataReader["SessionKeycode"]);

                            return result;
                        }
                    }
                    catch (SQLiteException sqlException)
                    {
                        // The inner message is appended directly to the logged text; the caller
                        // only receives the generic CCoreException code.
                        string message = sqlException.Message;
                        if (sqlException.InnerException != null)
                            message = message + sqlException.InnerException.Message;

                        Logger.GetInstance().LogCriticalError(message, "DataBaseQueries", "GetBatteryTestSessionCurrentKeycode", (int) EErrorCodes.ErrorGettingDataFromDatabase);
                        throw new CCoreException(EErrorCodes.ErrorGettingDataFromDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// When the update returns 0, for example because no current session row exists yet, a new
        /// row is inserted. Any other return value, including values above 1, skips the insert.
        /// </summary>
        public void UpdateOrInsertBatteryTestSessionCurrentKeycode(string currentKeycode)
        {
            // Update the current session, insert it when no row was updated
            if (UpdateBatteryTestSessionCurrentKeycode(currentKeycode) == 0)
            {
                InsertBatteryTestSessionCurrentKeycode(currentKeycode);
            }
        }

        public void DeleteBatteryTestSessionCurrentKeycode()
        {
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand(DataScripts.deleteBatteryTestSessionCurrentKeycode, _conn))
                {
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        // ExecuteNonQuery does not close the connection, so it stays open for the
                        // next locked call.
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException sqlException)
                    {
                        string message = sqlException.Message;
                        if (sqlException.InnerException != null)
                            message = message + sqlException.InnerException.Message;

                        Logger.GetInstance().LogCriticalError(message, "DataBaseQueries", "DeleteBatteryTestSessionCurrentKeycode", (int) EErrorCodes.ErrorJobNoItems);
                        throw new CCoreException(EErrorCodes.ErrorGettingDataFromDatabase);
                    }
                }
            }
        }


        public void DeleteExamItems(string keycode, string[] excludeItemIds)
        {
            TimeSpan timeTaken;
            // A null result is treated as missing content and thrown before anything is deleted.
            var contentItems = GetItemContentIdsForKeycode(keycode);

            if (contentItems == null)
                throw new CCoreException(EErrorCodes.ErrorContentItemNotFound);

            foreach (DataRow row in contentItems.Rows)
            {
                // int.Parse throws on a non-numeric ItemContentID, and that exception is not
                // caught here.
                var itemContentId = int.Parse(row["ItemContentID"].ToString());
                string contentId = row["ContentID"].ToString();
                // Matching uses exact, case-sensitive string equality on ContentID: an exclude
                // entry "A12" skips a row with "A12" but not one with "a12". excludeItemIds must
                // not be null.
                if (excludeItemIds.Contains(contentId))
                    continue;

                // The returned table decides the branch below. A null table aborts the loop with
                // an exception, so items handled earlier stay deleted and the download flag is
                // left unchanged.
                GetKeycodesForItemContentId(keycode, itemContentId, out var kCodes);

                if (kCodes==null)
                {
                    //This may be the case for static itmes or dynamic ones without files but should not happen for database ones.
                    _logger.LogCriticalError("Unexpected null value where attempting to find keycode, this is possible for a static item without files or a content item not in use and thus having no records",
                        "DataBaseQueries", "DeleteExamItems",(int)EErrorCodes.ContentNotDeleted);
                    throw new CCoreException(EErrorCodes.ErrorDeletingJobContentFromDb);
                }
                
                var kCodeReader = kCodes.CreateDataReader();

                var startTime = DateTime.Now;

                // When the lookup returns any rows, only the link between this keycode and the
                // item is removed and the item itself is kept.
                if (kCodeReader.HasRows)
                {
                        DeleteKeycodeItemLink(itemContentId, keycode);
                }
                else
                {
                    // With no rows, the item record is deleted first, unless
                    // ASSUME_CONTENT_IS_IN_USE_AT_DELETION is set; the link is removed in either
                    // case.
                    if (!ConstantsFactory.GetConstants().ASSUME_CONTENT_IS_IN_USE_AT_DELETION)
                        DeleteItemForExam(itemContentId);

                    DeleteKeycodeItemLink(itemContentId, keycode);
                }

                var endTime = DateTime.Now;
                // TimeSpan.Seconds is only the seconds component, so a 75-second run is logged as
                // 15 seconds.
                timeTaken = endTime.Subtract(startTime);
                _logger.LogDebugEvent("Content delete for content " + itemContentId + ", total handling time " + timeTaken.Seconds +
                                      " seconds.","DataBaseQueries","DeleteExamItems", (int)EErrorCodes.NoError);
            }
            


            // This is reached only when every row was processed without an exception.
            SetExamContentDownloadFlag(keycode, false);
        }

        public void SetCanBeDeleted(string keycode, bool value)
        {
            var command = new SQLiteCommand
            {
                CommandText = DataScripts.setCanBeDeleted
            };

            var keyParam = new SQLiteParameter("@keycode", DbType.String) { Value = keycode };
            command.Parameters.Add(keyParam);

            var valParam = new SQLiteParameter("@CanDelete", DbType.Boolean) { Value = value };
            command.Parameters.Add(valParam);

            CallSqlCommand(command, EErrorCodes.NULL_VALUE);
        }

        public List<string> GetExamSessionsToCheckCentralState(int skip, int take)
        {
            var command = new SQLiteCommand();

            var skipParam = new SQLiteParameter("@skip", DbType.Int32) { Value = skip };
            command.Parameters.Add(skipParam);
            
            var takeParam = new SQLiteParameter("@take", DbType.Int32) { Value = take };
            command.Parameters.Add(takeParam);

            var lastRefreshParam = new SQLiteParameter("@lastRefresh", DbType.Date) { Value = DateTime.Today };
            command.Parameters.Add(lastRefreshParam);

            command.CommandText = DataScripts.getExamsToCheckCentralState;

            DataTable databaseItems;
            try
            {
                databaseItems = CallSqlCommandDataTable(command, EErrorCodes.NULL_VALUE);
            }
            catch (Exception e)
            {
                databaseItems = new DataTable();
                _logger.LogCriticalError("Unable to get signets for unexpected reason: " + e.Message, "DataBaseQueries",
                    "GetExamSessionsToCheckCentralState", (int) EErrorCodes.ErrorGettingDataFromDatabase);
            }
            

            var examSessions = new List<string>();
            foreach (DataRow row in databaseItems.Rows)
                examSessions.Add(row["SessionKeycode"].ToString());

            return examSessions;
        }


        /// <summary>
        /// Returns the first column of the last row read, or null when the keycode matches no row.
        /// </summary>
        public string GetFilesListXml(string keyCode)
        {
            SQLiteParameter keyParam;

            using (var command = new SQLiteCommand())
            {
                // The lock is taken inside the using block, so the command is disposed after the
                // lock is released.
                lock (_threadLocker)
                {
                    string resultString = null;

                    try
                    {
                        command.CommandText = DataScripts.getFilesListXml;
                        keyParam = new SQLiteParameter("@keyCode", DbType.String) {Value = keyCode};
                        command.Parameters.Add(keyParam);

                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        command.Connection = _conn;

                        using (var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection))
                        {
                            while (dataReader.Read())
                                resultString = (string) dataReader[0];
                            dataReader.Close();
                        }

                        return resultString;
                    }
                    catch (SQLiteException sqlException)
                    {
                        var message = sqlException.Message;
                        if (sqlException.InnerException != null)
                            message += sqlException.InnerException.Message;

                        Logger.GetInstance().LogCriticalError("SQLite exception reading exam questions file list: " + message,
                            "DataBaseQueries", "GetFilesListXml", (int) EErrorCodes.ErrorGettingDataFromDatabase);
                        throw new CCoreException(EErrorCodes.ErrorGettingDataFromDatabase);
                    }
                    catch (Exception ex)
                    {
                        var message = ex.Message;
                        if (ex.InnerException != null)
                            message += ex.InnerException.Message;

                        Logger.GetInstance().LogCriticalError("SQLite exception reading exam questions file list: " + message,
                            "DataBaseQueries", "GetFilesListXml", (int) EErrorCodes.ErrorGettingDataFromDatabase);
                        throw new CCoreException(EErrorCodes.ErrorGettingDataFromDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// Returns whatever CallSqlCommand returns for the update of the file-list XML stored under
        /// the keycode.
        /// </summary>
        public int SetFilesListXml(string keyCode, string filesListXml)
        {

            var command = new SQLiteCommand {CommandText = DataScripts.updateFilesListXml};
            var keyParam = new SQLiteParameter("@keyCode", DbType.String) {Value = keyCode};
            command.Parameters.Add(keyParam);

            var filesListParam = new SQLiteParameter("@FilesList", DbType.String) {Value = filesListXml};
            command.Parameters.Add(filesListParam);

            return CallSqlCommand(command, EErrorCodes.NoError);
        }

        public string GetUserPassword(string user)
        {
            var command = new SQLiteCommand();

            var param = new SQLiteParameter("@user", DbType.String);

            command.Parameters.Add(param);

            // The value is set after the parameter is added, which works because the collection
            // holds the same parameter object.
            param.Value = user;

            command.CommandText = DataScripts.adminConsoleGetUserPassword;
            return CallSqlCommandSingleString(command, EErrorCodes.NoError);
        }

        public void DeleteUserByLogin(string userLogin)
        {
            var command = new SQLiteCommand();

            var param = new SQLiteParameter("@user", DbType.String);

            command.Parameters.Add(param);

            param.Value = userLogin;

            command.CommandText = DataScripts.deleteUserByUserName;
            // The string returned by the helper is discarded; the call is made only for the
            // command it runs.
            CallSqlCommandSingleString(command, EErrorCodes.NULL_VALUE);
        }

        public void UpdateUserLastLoginDate(string userLogin)
        {
            var command = new SQLiteCommand();

            var loginParam = new SQLiteParameter("@user", DbType.String);
            var dateParam = new SQLiteParameter("@LastLoginUTC", DbType.Date);

            command.Parameters.Add(loginParam);

            loginParam.Value = userLogin;
            // The UTC time is bound with DbType.Date.
            dateParam.Value = DateTime.UtcNow;

            command.Parameters.Add(dateParam);

            command.CommandText = DataScripts.updateUserLastLoginDate;
            CallSqlCommandSingleString(command, EErrorCodes.NULL_VALUE);
        }
    }
}
