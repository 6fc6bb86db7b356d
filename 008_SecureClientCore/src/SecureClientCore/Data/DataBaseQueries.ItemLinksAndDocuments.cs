/*
 * Keeps links between keycodes and item content IDs, and uploaded documents, in a SQLite database
 * reached through the shared connection _conn. Most methods build their own command under a lock
 * on _threadLocker. Each of those binds named parameters, opens _conn only if it is closed, and
 * runs a script from Properties.DataScripts. On a SQLiteException they log a critical error and
 * throw a CCoreException that carries an error code for that operation. The other methods build a
 * command and pass it, with an error code, to CallSqlCommand or CallSqlCommandDataTable.
 * InsertDocument returns the new row ID as text, and UpdateDocument rewrites a row chosen by its
 * document ID.
 */
using System;
using System.Data;
using System.Data.SQLite;
using SecureClientCore.Logging;

namespace SecureClientCore.Data
{
    partial class DataBaseQueries: DataBase
    {
        /// <summary>
        /// Inserts the keycode and item content ID link.
        /// </summary>
        /// <param name="keycode">The keycode.</param>
        /// <param name="itemContentId">The item content ID.</param>
        public void InsertItemIdKeycodeLink(string keycode, int itemContentId)
        {
            // Every method here that builds its own command locks the same _threadLocker, so the
            // open check, the execution and any read of _conn state happen without another of
            // these methods running in between.
            lock (_threadLocker)
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        SQLiteParameter sqlParamKeycode = default;
                        SQLiteParameter sqlParamContentId = default;

                        // The parameter names bound below must match the placeholders in this
                        // script text, or SQLite will not bind them.
                        command.CommandText = Properties.DataScripts.insertItemIdKeycodeLink;

                        sqlParamContentId = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_CONTENT_ID, DbType.Int32);
                        sqlParamContentId.Value = itemContentId;
                        command.Parameters.Add(sqlParamContentId);

                        sqlParamKeycode = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_KEYCODE, DbType.String);
                        sqlParamKeycode.Value = keycode;
                        command.Parameters.Add(sqlParamKeycode);

                        // The connection is opened only when its state is Closed; it is left open
                        // afterwards, so later calls reuse it.
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        command.Connection = _conn;

                        // ExecuteScalar runs the insert, and its return value is discarded.
                        command.ExecuteScalar();
                    }

                    catch (SQLiteException ex)
                    {
                        // A SQLiteException whose error code equals SQLITE_CONSTRAINT is
                        // swallowed, so an insert that breaks a table constraint returns normally,
                        // with nothing logged. Any other SQLite error is logged and rethrown as
                        // DB_INSERT_FAILED.
                        if (ex.ErrorCode != ApplicationConstants.SQLITE_CONSTRAINT)
                        {
                            // The inner exception message is appended directly after the outer
                            // message, with no separator, so the log shows one run-on string.
                            string errorString = ex.Message;
                            if (ex.InnerException != null)
                            {
                                errorString = errorString + ex.InnerException.Message;
                            }

                            // The method handle's hash code is passed as the identifier for the
                            // failing method in the critical log entry.
                            Logger.GetInstance().LogCriticalError(errorString,
                                ApplicationConstants.CLIENT_MODULE_CORE,
                                this.GetType().FullName,
                                System.Reflection.MethodBase.GetCurrentMethod().MethodHandle.GetHashCode());

                            // Only the error code reaches the caller; the SQLiteException is not
                            // attached to the new exception.
                            throw new CCoreException(EErrorCodes.DB_INSERT_FAILED);
                        }
                    }
                    finally
                    {
                        command.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Binds the keycode and leaves execution, connection handling and failure handling to
        /// CallSqlCommandDataTable, passing it the error code to use on failure. This method takes
        /// no lock itself.
        /// </summary>
        public DataTable GetItemContentIdsForKeycode(string keycode)
        {
            SQLiteParameter param;
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = Properties.DataScripts.getItemContentIdsForKeycode;
            param = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_KEYCODE, DbType.String);
            param.Value = keycode;
            cmd.Parameters.Add(param);
            return CallSqlCommandDataTable(cmd, EErrorCodes.DB_BULK_INSERT_DOCUMENT_FAILED);
        }

        /// <summary>
        /// Results come back through the out DataSet rather than a return value. Because any SQLite
        /// failure throws, a caller only ever receives a filled DataSet from a normal return.
        /// </summary>
        public void GetKeycodesForItemContentId(string keycode, int itemContentId, out DataSet keycodes)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    keycodes = null;
                    try
                    {
                        SQLiteParameter sqlParamKeycode = default;
                        SQLiteParameter sqlParamContentId = default;

                        // Both the content ID and the keycode are bound, so the script's rows are
                        // filtered by the pair of values passed in.
                        cmd.CommandText = Properties.DataScripts.getKeycodesForItemContentId;

                        sqlParamContentId = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_CONTENT_ID, DbType.Int32);
                        sqlParamContentId.Value = itemContentId;
                        cmd.Parameters.Add(sqlParamContentId);

                        sqlParamKeycode = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_KEYCODE, DbType.String);
                        sqlParamKeycode.Value = keycode;
                        cmd.Parameters.Add(sqlParamKeycode);

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        cmd.Connection = _conn;

                        // The adapter runs cmd on the connection that is already open.
                        // DbDataAdapter.Fill leaves a connection open when it was open before the
                        // call.
                        var dataAdapter = new SQLiteDataAdapter(cmd);

                        keycodes = new DataSet();
                        // Fill adds one DataTable for each result set the script returns. A query
                        // that matches nothing still yields a table with no rows.
                        dataAdapter.Fill(keycodes);

                        return;
                    }

                    catch (SQLiteException ex)
                    {
                        // Unlike the insert, this handler has no constraint filter: every SQLite
                        // error is logged and surfaced as DB_QUERY_FAILED.
                        string errorString = ex.Message;
                        if (ex.InnerException != null)
                        {
                            errorString = errorString + ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(errorString,
                            ApplicationConstants.CLIENT_MODULE_CORE,
                            this.GetType().FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().MethodHandle.GetHashCode());

                        throw new CCoreException(EErrorCodes.DB_QUERY_FAILED);
                    }
                }
            }
        }
        /// <summary>
        /// Takes no parameters and passes NULL_VALUE as the error code for CallSqlCommandDataTable
        /// to use on failure.
        /// </summary>
        public DataTable GetKeycodesForItems()
        {
            SQLiteCommand cmd;
            cmd = new SQLiteCommand();
            cmd.CommandText = Properties.DataScripts.getKeycodesForItems;
            return CallSqlCommandDataTable(cmd, EErrorCodes.NULL_VALUE);
        }
        /// <summary>
        /// Runs four wipe scripts one after another, each as its own call to CallSqlCommand. The
        /// order is keycode-item links, exams, item content, then exam session documents. If one
        /// call throws, the later wipes do not run, and the shown code wraps no transaction around
        /// them.
        /// </summary>
        public void CleanContent()
        {
            SQLiteCommand cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.wipeKeyCodeItemsTable;
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            // A fresh command is made for each script, so no text or parameters carry over from
            // the previous wipe.
            cmd = new SQLiteCommand();
            cmd.CommandText = Properties.DataScripts.wipeExamTable;
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            cmd = new SQLiteCommand();
            cmd.CommandText = Properties.DataScripts.wipeItemContentTable;
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);

            cmd = new SQLiteCommand();
            cmd.CommandText = Properties.DataScripts.wipeExamSessionDocumentTable;
            CallSqlCommand(cmd, EErrorCodes.NULL_VALUE);
        }
        /// <summary>
        /// Binds the same content ID and keycode pair as the insert. Here any SQLiteException,
        /// including a constraint error, is logged and thrown as DB_DELETE_FAILED.
        /// </summary>
        public void DeleteKeycodeItemLink(int itemContentId, string keycode)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        SQLiteParameter sqlParamKeycode = default;
                        SQLiteParameter sqlParamContentId = default;

                        command.CommandText = Properties.DataScripts.deleteKeycodeItemLink;

                        sqlParamContentId = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_CONTENT_ID, DbType.Int32);
                        sqlParamContentId.Value = itemContentId;
                        command.Parameters.Add(sqlParamContentId);

                        sqlParamKeycode = new SQLiteParameter(ApplicationConstants.SQLITE_PARAM_KEYCODE, DbType.String);
                        sqlParamKeycode.Value = keycode;
                        command.Parameters.Add(sqlParamKeycode);

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        command.Connection = _conn;

                        // The result of ExecuteScalar is ignored, so a call that matches no link
                        // completes silently, the same as a real delete.
                        command.ExecuteScalar();
                    }

                    catch (SQLiteException ex)
                    {
                        string errorString = ex.Message;
                        if (ex.InnerException != null)
                        {
                            errorString = errorString + ex.InnerException.Message;
                        }

                        // This log message is prefixed with SQL_EXCEPTION; the insert and the
                        // keycode query log the bare message.
                        Logger.GetInstance().LogCriticalError(ApplicationConstants.SQL_EXCEPTION + errorString,
                            ApplicationConstants.CLIENT_MODULE_CORE,
                            this.GetType().FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().MethodHandle.GetHashCode());

                        throw new CCoreException(EErrorCodes.DB_DELETE_FAILED);
                    }
                    finally
                    {
                        command.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Adds a document row with upload status 0 and the current local time as its upload date,
        /// then returns the new rowid as a decimal string.
        /// </summary>
        public string InsertDocument(string itemId, int examSessionId, string userFileName, byte[] document, int documentTypeId = 0)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    long docId;
                    string docIdStr;

                    try
                    {
                        command.CommandText = Properties.DataScripts.uploadNewDocument;

                        // AddWithValue infers each parameter's database type from the CLR value,
                        // unlike the explicit DbType parameters the link methods use.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_ITEM_ID, itemId);


                        // The upload date is stored as text formatted with DATETIME_FORMAT under
                        // the current culture, so the stored text can differ between machines with
                        // different culture settings.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_UPLOADED_DATE, DateTime.Now.ToString(ApplicationConstants.DATETIME_FORMAT, System.Globalization.CultureInfo.CurrentCulture));

                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_EXAM_SESSION_ID, examSessionId);
                        // Each new document starts with upload status 0.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_UPLOAD_STATUS_ID, 0);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCUMENT_NAME, userFileName);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCUMENT, document != null ? (object)document : DBNull.Value); //if document is null, then we will add DBNull, otherwise, document
                        // When no type is given, documentTypeId defaults to 0.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCUMENT_TYPE_ID, documentTypeId);

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        command.Connection = _conn;

                        // Execute the command
                        command.ExecuteNonQuery();

                        // LastInsertRowId is read while the lock is still held, so no other
                        // locking method can insert in between. For example, a new row with rowid
                        // 42 makes this method return "42".
                        docId = _conn.LastInsertRowId;
                        docIdStr = docId.ToString();

                    }

                    catch (SQLiteException ex)
                    {
                        string errorString = ex.Message;
                        if (ex.InnerException != null)
                        {
                            errorString = errorString + ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(ApplicationConstants.SQL_EXCEPTION + errorString,
                            ApplicationConstants.CLIENT_MODULE_CORE,
                            this.GetType().FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().MethodHandle.GetHashCode());

                        // Document inserts report failure as DB_BULK_INSERT_DOCUMENT_FAILED.
                        throw new CCoreException(EErrorCodes.DB_BULK_INSERT_DOCUMENT_FAILED);
                    }

                    // docIdStr is always assigned here, because the only path that skips the
                    // assignment is the catch, and the catch throws.
                    return docIdStr;
                }
            }
        }
        /// <summary>
        /// Rewrites the document chosen by docId with new item, session, name, content and upload
        /// date, sets the checksum parameter to -1, and returns the ExecuteNonQuery row count. The
        /// upload date is bound as a DateTime, not as the formatted string InsertDocument uses, so
        /// its stored form depends on the SQLite provider's DateTime conversion.
        /// </summary>
        public int UpdateDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document, DateTime uploadeddate)
        {
            int affectedRows;

            lock (_threadLocker)
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        command.CommandText = Properties.DataScripts.replaceUploadedDocument;

                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCID, docId);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_EXAM_SESSION_ID, examSessionId);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_ITEM_ID, itemId);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCUMENT_NAME, userFileName);
                        // A null document is bound as DBNull, so the column receives SQL NULL
                        // rather than an empty byte array.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_DOCUMENT, document != null ? (object)document : DBNull.Value); //if document is null, then we will add DBNull, otherwise, document
                        // Each rewrite passes -1 as the checksum ID.
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_CHECKSUM_ID, -1);
                        command.Parameters.AddWithValue(ApplicationConstants.SQLITE_PARAM_UPLOADED_DATE, uploadeddate);

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }
                        command.Connection = _conn;

                        // The count is the number of rows the script changed. A docId that matches
                        // no row gives 0, with no exception.
                        affectedRows = command.ExecuteNonQuery();
                    }

                    catch (SQLiteException ex)
                    {
                        string errorString = ex.Message;
                        if (ex.InnerException != null)
                        {
                            errorString = errorString + ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(ApplicationConstants.SQL_EXCEPTION + errorString,
                            ApplicationConstants.CLIENT_MODULE_CORE,
                            this.GetType().FullName,
                            System.Reflection.MethodBase.GetCurrentMethod().MethodHandle.GetHashCode());

                        throw new CCoreException(EErrorCodes.DB_BULK_INSERT_DOCUMENT_FAILED);
                    }
                }
            }
            // affectedRows is returned after the lock is released. It is always assigned, because
            // the catch path throws before reaching this line.
            return affectedRows;
        }
    }
}
