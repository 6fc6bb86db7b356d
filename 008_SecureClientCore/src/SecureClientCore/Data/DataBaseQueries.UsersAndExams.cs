/*
 * Reads and writes users and exams in the local SQLite database: an exam's completion date, a
 * user's name and key (inserted or updated), a check of a name/key pair, deletion of a session's
 * documents, and exam and item rows loaded into a DataSet or DataTable. Each method that builds
 * its own query takes `_threadLocker`, opens the shared `_conn` only when it is closed, and passes
 * values as named parameters. When such a method hits a SQLiteException, it logs a critical error
 * and throws a CCoreException with a fixed code. `GetAllExamKeycodes` builds on `GetExams`, and
 * two methods hand their command to the shared `CallSqlCommand` helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using SecureClientCore.Logging;
using SecureClientCore.Model;
using SecureClientCore.Model.Audit;
using SecureClientCore.Model.ExternalResource;
using SecureClientCore.Model.zString;
using static HtmlAgilityPack.HtmlEntity;
using System.Runtime.ConstrainedExecution;
using SecureClientCore.Data.Services.MultipleKeycodes;
using Surpass.Common.CustomExceptions.CCore;
using SecureClientCore.Properties;

namespace SecureClientCore.Data {
    public partial class DataBaseQueries : DataBase, IData, IDisposable {
        #region IDataMembers

        /// <summary>
        /// Returns the completed-on value of the first row that `getCompletionDate` yields for the
        /// keycode. The lock is held for the whole query because `_conn` is shared by every method
        /// here.
        /// </summary>
        public DateTime GetCompletionDate(string keycode) {
            lock (_threadLocker) {
                using (SQLiteCommand cmd = new SQLiteCommand()) {
                    SQLiteDataReader myReader = null;
                    DateTime result;

                    try {
                        cmd.CommandText = DataScripts.getCompletionDate;
                        SQLiteParameter param = new SQLiteParameter(Constants.KEYCODE, DbType.String);
                        cmd.Parameters.Add(param);
                        param.Value = keycode;

                        // The connection is opened on demand and left open after the query, so
                        // later calls reuse it.
                        if (_conn.State == ConnectionState.Closed) {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;
                        myReader = cmd.ExecuteReader();
                        // A missing row and a DBNull value both give CCST005. This exception is
                        // not a SQLiteException, so it skips the catch below and reaches the
                        // caller without being logged.
                        if (!myReader.Read() || myReader[ColumnNames.COMPLETED_ON_COLUMN] == DBNull.Value)
                            throw new CCoreException(EErrorCodes.CCST005);

                        // The value is turned into text and parsed back with `DateTime.Parse`,
                        // which uses the current culture's date format.
                        result = DateTime.Parse(myReader[ColumnNames.COMPLETED_ON_COLUMN].ToString());
                    } catch (SQLiteException ex) {
                        string exceptionMessage = ex.Message;

                        if (ex.InnerException != null) {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Failed to locate keycode completion date. Exception: " + exceptionMessage, DataScripts.getCompletionDate, "", (int)SecureClientCore.EErrorCodes.CCST005);
                        throw new CCoreException(EErrorCodes.CCST005);
                    } finally {
                        cmd.Dispose();
                        // The reader is still null if the failure happened before `ExecuteReader`
                        // ran, so it is only closed when it exists.
                        if (myReader != null) {
                            myReader.Close();
                            myReader.Dispose();
                        }
                    }

                    // `result` is only reached when nothing was thrown, so it always holds a
                    // parsed date here.
                    return result;
                }
            }
        }

        /// <summary>
        /// Creates or updates a user to the database.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void UpdateUser(string userName, string password) {
                lock (_threadLocker) // Don't allow multiple threads to touch the DB at the same time.
                {
                    // Not in a using block, because the variable is replaced by a new command
                    // below. The outer finally disposes whichever instance is current at that
                    // point.
                    SQLiteCommand cmdSelection = new SQLiteCommand();
                    try {
                        // The inner try turns SQLite errors into CCST025. The outer finally
                        // disposes the command on every path, including that rethrow.
                        try {
                            cmdSelection.CommandText = DataScripts.getUser;

                            SQLiteParameter param = new SQLiteParameter(Constants.USER_NAME, DbType.String);
                            cmdSelection.Parameters.Add(param);
                            param.Value = userName;

                            if (_conn.State == ConnectionState.Closed) {
                                _conn.Open();
                            }

                            cmdSelection.Connection = _conn;
                            using (SQLiteDataReader reader = cmdSelection.ExecuteReader()) {
                                // An upsert built from two steps: if any row exists for
                                // `userName`, the update script runs next, otherwise the insert
                                // script. Because the command is replaced, the earlier parameter
                                // is lost, which is why the parameters are added again below.
                                if (reader.Read()) {
                                    cmdSelection.Dispose();
                                    cmdSelection = new SQLiteCommand();
                                    cmdSelection.CommandText = DataScripts.updateUser;
                                } else {
                                    cmdSelection.Dispose();
                                    cmdSelection = new SQLiteCommand();
                                    cmdSelection.CommandText = DataScripts.insertUser;
                                }

                                // The reader is closed before the write runs on the same
                                // connection.
                                reader.Close();
                            }

                            // Both the update and insert scripts get the same two parameters, user
                            // name and user key.
                            param = new SQLiteParameter(Constants.USER_NAME, DbType.String);
                            cmdSelection.Parameters.Add(param);
                            param.Value = userName;

                            SQLiteParameter param2 = new SQLiteParameter(Constants.USER_KEY, DbType.String);
                            cmdSelection.Parameters.Add(param2);
                            param2.Value = password;

                            cmdSelection.Connection = _conn;
                            // Runs the write. Any returned value is discarded.
                            cmdSelection.ExecuteScalar();
                        } catch (SQLiteException ex) {
                            string exceptionMessage = ex.Message;

                            if (ex.InnerException != null) {
                                exceptionMessage += ex.InnerException.Message;
                            }

                            // Logged with the `getUser` script name and CCST025, whichever of the
                            // three steps failed.
                            Logger.GetInstance().LogCriticalError("Failed to get a USER_NAME. Exception: " + exceptionMessage, DataScripts.getUser, "", (int)SecureClientCore.EErrorCodes.CCST025);
                            throw new CCoreException(EErrorCodes.CCST025);
                        }
                    } finally {
                        cmdSelection.Dispose();
                    }
                }
        }

        /// <summary>
        /// Validate user name and password.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns>Returns true if we found a match with the user_name and password provided, false otherwise.</returns>
        public bool ValidateUser(string userName, string password) {
            // Stays false unless the query returns a row. Every failure throws instead of
            // returning false.
            bool result = false;
                lock (_threadLocker)
                {
                    using (SQLiteCommand cmdGetRecord = new SQLiteCommand()) {
                        SQLiteDataReader myReader = null;
                        try {
                            cmdGetRecord.CommandText = DataScripts.validateUser;

                            SQLiteParameter param1 = new SQLiteParameter(Constants.USER_NAME, DbType.String);
                            cmdGetRecord.Parameters.Add(param1);
                            param1.Value = userName;

                            SQLiteParameter param2 = new SQLiteParameter(Constants.USER_KEY, DbType.String);
                            cmdGetRecord.Parameters.Add(param2);
                            param2.Value = password;

                            if (_conn.State == ConnectionState.Closed) {
                                _conn.Open();
                            }

                            cmdGetRecord.Connection = _conn;
                            myReader = cmdGetRecord.ExecuteReader();
                            // True when `validateUser` returns at least one row for the name and
                            // key. No column is read, so the matching rule lies entirely in the
                            // script.
                            result = myReader.Read();
                            myReader.Close();
                        } catch (SQLiteException ex) {
                            string exceptionMessage = ex.Message;

                            if (ex.InnerException != null) {
                                exceptionMessage += ex.InnerException.Message;
                            }

                            Logger.GetInstance().LogCriticalError("Failed to perform a USER_NAME/CCUSER_KEY lookup. Exception: " + exceptionMessage, DataScripts.validateUser, "", (int)SecureClientCore.EErrorCodes.CCST332);
                            throw new CCoreException(EErrorCodes.CCST332);
                        } finally {
                            cmdGetRecord.Dispose();
                            if (myReader != null) {
                                myReader.Dispose();
                            }
                        }
                    }
                }
            // Returned after the lock is released.
            return result;
        }

        /// <summary>
        /// Delete the documents from the local DB.
        /// </summary>
        public int DeleteDocumentsByExamSessionId(string examSessionId) {
            // This method takes no lock and does not dispose the command itself. Both are left to
            // `CallSqlCommand`, whose integer result is returned unchanged.
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = DataScripts.deleteDocumentsByExamSessionId;

            SQLiteParameter param = new SQLiteParameter(Constants.EXAM_SESSION_ID, DbType.String);
            cmd.Parameters.Add(param);
            param.Value = examSessionId;

            return CallSqlCommand(cmd, EErrorCodes.CCST836);
        }

        /// <summary>
        /// Fills a new DataSet with the rows `getExamXml` returns for the keycode. The out value is
        /// assigned before anything can fail, and every failure path throws, so callers only see a
        /// filled set.
        /// </summary>
        public void GetExamsXml(string keycode, out DataSet myResultSet) {
            lock (_threadLocker) {
                using (SQLiteCommand cmd = new SQLiteCommand()) {
                    try {
                        cmd.CommandText = DataScripts.getExamXml;

                        SQLiteParameter param = new SQLiteParameter(Constants.KEYCODE, DbType.String);
                        cmd.Parameters.Add(param);
                        param.Value = keycode;

                        myResultSet = new DataSet();

                        if (_conn.State == ConnectionState.Closed) {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;

                        // The adapter runs the command on the already-open shared connection and
                        // adds the result as a table in `myResultSet`.
                        var da = new SQLiteDataAdapter(cmd);
                        da.Fill(myResultSet);
                    } catch (SQLiteException ex) {
                        string exceptionMessage = ex.Message;

                        if (ex.InnerException != null) {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Failed to locate keycode in the db.It may have been deleted If you still need this keycode you should reinstall. Exception: " + exceptionMessage, DataScripts.getExamXml, "", (int)SecureClientCore.EErrorCodes.CCST020);
                        throw new CCoreException(EErrorCodes.CCST1065);
                    } catch (Exception ex) {
                        string exceptionMessage = ex.Message;

                        if (ex.InnerException != null) {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Failed to locate keycode in the db.It may have been deleted If you still need this keycode you should reinstall. Exception: " + exceptionMessage, DataScripts.getExamXml, "", (int)SecureClientCore.EErrorCodes.CCST020);
                        throw new CCoreException(EErrorCodes.CCST1065);
                    } finally {
                        cmd.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The command carries only the script text. The using block disposes it once
        /// `CallSqlCommandDataTable` returns, and a failure there is reported with CCST1066.
        /// </summary>
        public DataTable GetItems() {
            using (SQLiteCommand cmd = new SQLiteCommand(DataScripts.getItems)) {
                return CallSqlCommandDataTable(cmd, EErrorCodes.CCST1066);
            }
        }

        /// <summary>
        /// Fetch's all KeyCodes from the Exams table
        /// </summary>
        /// <returns>List<KeyCode></returns>
        public List<string> GetAllExamKeycodes() {
            // Collects the keycode column from every row that `GetExams` loads. An empty table
            // gives an empty list.
            List<string> keycodes = new List<string>();
            try {
                DataSet ds = null;
                GetExams(out ds);
                // A DataTableReader's `Read` only moves through the first table of the set;
                // without `NextResult` no later table is read.
                using (DataTableReader reader = ds.CreateDataReader()) {
                    if (reader.HasRows) {
                        while (reader.Read() == true) {
                            // A DBNull keycode becomes an empty string in the list.
                            string keycode = reader[ColumnNames.KEYCODE_ID].ToString();
                            keycodes.Add(keycode);
                        }
                    }
                }
                // The DataSet is disposed only on the success path.
                ds.Dispose();
            } catch (Exception ex) {
                Logger.GetInstance().LogException(ex, "Failed to read data from structured binary file", System.Reflection.MethodBase.GetCurrentMethod().Name, (int)SecureClientCore.EErrorCodes.CCST1067);
                throw new CCoreException(EErrorCodes.CCST787);
            }

            return keycodes;
        }

        /// <summary>
        /// Fills a new DataSet with all rows of `getExams`, which takes no parameters. The lock,
        /// lazy open and error handling match `GetExamsXml`, except that failures are logged with
        /// CCST030 before CCST1065 is thrown.
        /// </summary>
        public void GetExams(out DataSet myResultSet) {
            lock (_threadLocker) {
                using (SQLiteCommand cmd = new SQLiteCommand()) {
                    try {
                        cmd.CommandText = DataScripts.getExams;

                        myResultSet = new DataSet();

                        if (_conn.State == ConnectionState.Closed) {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;

                        var da = new SQLiteDataAdapter(cmd);
                        da.Fill(myResultSet);
                    } catch (SQLiteException ex) {
                        string exceptionMessage = ex.Message;

                        if (ex.InnerException != null) {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Failed to locate keycode in the db.It may have been deleted If you still need this keycode you should reinstall. Exception: " + exceptionMessage, DataScripts.getExams, "", (int)SecureClientCore.EErrorCodes.CCST030);
                        throw new CCoreException(EErrorCodes.CCST1065);
                    } catch (Exception ex) {
                        string exceptionMessage = ex.Message;

                        if (ex.InnerException != null) {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Failed to locate keycode in the db.It may have been deleted If you still need this keycode you should reinstall. Exception: " + exceptionMessage, DataScripts.getExams, "", (int)SecureClientCore.EErrorCodes.CCST030);
                        throw new CCoreException(EErrorCodes.CCST1065);
                    } finally {
                        cmd.Dispose();
                    }
                }
            }
        }
        #endregion
    }
}
