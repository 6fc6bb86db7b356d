/*
 * Reads and updates a local SQLite store of uploaded documents and their data chunks for an exam
 * session. Every method takes _threadLocker, so calls on the shared _conn run one at a time. Each
 * method reopens _conn if it is not open, binds its parameters to a script text from
 * Properties.DataScripts, and hands results back through out or ref parameters or a returned
 * string. Most methods log a critical error on SQLiteException and throw CCoreException instead.
 * GetAllDocumentsForUploadingAndSetSyncingState reads pending documents and marks each one as
 * syncing inside one transaction, so the read and the updates are kept or dropped together.
 */
using SecureClientCore.Logging;
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Gets the number of upload attempts for a certain htmlDocId
        /// </summary>
        public void GetNumberofUploadedItems(int docId, string itemId, int examSessionId, out int numberofDocuments)
        {
            // The lock keeps this call from interleaving its open, execute and close on _conn with
            // another thread using the same connection.
            lock (_threadLocker)
            {
                SQLiteCommand command = null;
                SQLiteDataReader reader = null;
                // -1 is the result when the query yields no row, and it stays -1 if an exception
                // is thrown.
                numberofDocuments = -1;

                try
                {
                    command = new SQLiteCommand
                    {
                        CommandText = Properties.DataScripts.getNumofUploadedDocuments
                    };

                    SQLiteParameter sqlParamItemId = new SQLiteParameter("@itemId", DbType.String);
                    SQLiteParameter sqlParamDocId = new SQLiteParameter("@docId", DbType.Int32);
                    SQLiteParameter sqlParamExamSessionId = new SQLiteParameter("@examSessionId", DbType.Int32);

                    sqlParamDocId.Value = docId;
                    sqlParamItemId.Value = itemId;
                    sqlParamExamSessionId.Value = examSessionId;

                    command.Parameters.Add(sqlParamItemId);
                    command.Parameters.Add(sqlParamDocId);
                    command.Parameters.Add(sqlParamExamSessionId);

                    if (_conn.State != ConnectionState.Open)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;
                    // CloseConnection makes closing the reader also close _conn, so the next call
                    // in this class reopens it through the state check above.
                    reader = command.ExecuteReader(CommandBehavior.CloseConnection);
                    // Each row overwrites the count, so the last row wins; rows holding 3 then 5
                    // leave numberofDocuments at 5.
                    while (reader.Read())
                    {
                        // Convert.ToInt32 raises a non-SQLite exception on a value it cannot
                        // convert, and the catch below does not log that exception.
                        numberofDocuments = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                    }
                    reader.Close();

                }
                catch (SQLiteException sqlEx)
                {
                    // The inner exception message is appended with no separator, so the log gets
                    // both texts run together.
                    string errorDetails = sqlEx.Message;

                    if (sqlEx.InnerException != null)
                    {
                        errorDetails += sqlEx.InnerException.Message;
                    }

                    // The first text is the source label and the second is the context written to
                    // the log; the error enum is passed as its int value.
                    Logger.GetInstance().LogCriticalError(errorDetails, "DataBaseQueries.GetNumberofDocumentUploadAttempts",
                        "While trying to determine how many upload  attempts the specified document has received", (int)ErrorMessages.eContactAdministrator);

                    // Only the error code reaches the caller, and the SQLite exception is not
                    // attached, so the logged text is the only record of the cause.
                    throw new CCoreException(EErrorCodes.eCannotAccessDataStore);
                }
                finally
                {
                    command.Dispose();

                    // reader is still null if the failure happened before ExecuteReader returned,
                    // which is why it is checked before it is closed.
                    if(reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the placeholder for the uploaded document body
        /// </summary>
        /// <returns>Returns the aliased id for the uploaded document</returns>
        public string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] myFileContent)
        {
            lock (_threadLocker)
            {
                string documentAliasedId = string.Empty;
                SQLiteCommand command = new SQLiteCommand();
                // Because myFileContent is a ref parameter, this reset is visible to the caller at
                // once, so a failed call leaves null rather than bytes from an earlier call.
                myFileContent = null;

                try
                {
                    command.CommandText = Properties.DataScripts.getUploadedDocumentContents;

                    SQLiteParameter sqlParamItemId = new SQLiteParameter("@itemId", DbType.String);
                    SQLiteParameter sqlParamDocId = new SQLiteParameter("@docId", DbType.Int32);
                    SQLiteParameter sqlParamExamSessionId = new SQLiteParameter("@examSessionId", DbType.Int32);

                    sqlParamItemId.Value = itemId;
                    sqlParamDocId.Value = docId;
                    sqlParamExamSessionId.Value = examSessionId;

                    command.Parameters.Add(sqlParamItemId);
                    command.Parameters.Add(sqlParamDocId);
                    command.Parameters.Add(sqlParamExamSessionId);

                    if (_conn.State != ConnectionState.Open)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;
                    // ExecuteScalar returns the first column of the first row, or null when no row
                    // matches, and null passes through the byte[] cast unchanged.
                    myFileContent = (byte[])command.ExecuteScalar();

                    if (myFileContent != null)
                    {
                        // A fixed marker tells the caller the body was found and is now in
                        // myFileContent.
                        documentAliasedId = "{UPLOADED}";
                    }
                    else
                    {
                        // The placeholder names the missing document; for itemId "Q7" and docId 3
                        // it is "{Q7_DOCID_3_NOT_UPLOADED}".
                        documentAliasedId = "{" + itemId + "_" + "DOCID" + "_" + docId + "_" + "NOT_UPLOADED" + "}";
                    }
                }
                catch (SQLiteException sqlEx)
                {
                    string errorDetails = sqlEx.Message;

                    if (sqlEx.InnerException != null)
                    {
                        errorDetails += sqlEx.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(errorDetails, "DataBaseQueries.GetUploadedDocument",
                        "While trying to determine if  the specified document has been uploaded", (int)ErrorMessages.eContactAdministrator);

                    throw new CCoreException(EErrorCodes.eCannotAccessDataStore);
                }
                finally
                {
                    command.Dispose();
                }

                return documentAliasedId;
            }
        }

        /// <summary>
        /// Fills data with the pending document rows for one exam session and changes no state; the
        /// transactional variant below runs the same script and also marks each row.
        /// </summary>
        public void GetAllDocumentsForUploading(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                SQLiteCommand command = new SQLiteCommand();

                try
                {
                    // data is assigned first so the out parameter is set before any step that can
                    // throw.
                    data = null;

                    command.CommandText = Properties.DataScripts.getAllUploadedDocuments;

                    SQLiteParameter sqlParamExamSessionId = new SQLiteParameter("@examSessionId", DbType.Int32);
                    sqlParamExamSessionId.Value = examSessionId;
                    command.Parameters.Add(sqlParamExamSessionId);

                    if (_conn.State != ConnectionState.Open)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;

                    // Fill runs the command and adds one DataTable for each result set the script
                    // returns, so a query with no matches gives an empty table, not a null
                    // DataSet.
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                    data = new DataSet();
                    adapter.Fill(data);

                }
                catch (SQLiteException sqlEx)
                {
                    string errorDetails = sqlEx.Message;

                    if (sqlEx.InnerException != null)
                    {
                        errorDetails += sqlEx.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(errorDetails, "DataBaseQueries.GetAllDocumentsForUploading",
                        "While trying to fetch all uploaded documents which are not synced", (int)ErrorMessages.eContactAdministrator);

                    throw new CCoreException(EErrorCodes.eCannotAccessDataStore);
                }
                finally
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetches every pending chunk row for an exam session, using the same open, fill and log
        /// pattern as the document queries.
        /// </summary>
        public void GetAllDataChunksForUploadingByExamSessionId(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                // The using block disposes the command on both the normal and the exception path,
                // and so does the work of a finally block here.
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        data = null;

                        command.CommandText = Properties.DataScripts.getAllUploadedChunksByExamSessionId;

                        // AddWithValue takes its type from the int argument instead of naming
                        // DbType.Int32 as the older methods do.
                        command.Parameters.AddWithValue("@examSessionId", examSessionId);

                        if (_conn.State != ConnectionState.Open)
                        {
                            _conn.Open();
                        }

                        command.Connection = _conn;

                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        data = new DataSet();
                        adapter.Fill(data);
                    }
                    catch (SQLiteException sqlEx)
                    {
                        string errorDetails = sqlEx.Message;

                        if (sqlEx.InnerException != null)
                        {
                            errorDetails += sqlEx.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(errorDetails, "DataBaseQueries.GetAllDataChunksForUploadingByExamSessionId",
                            "While trying to fetch all uploaded chunks which are not synced", (int)ErrorMessages.eContactAdministrator);

                        throw new CCoreException(EErrorCodes.eCannotAccessDataStore);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches chunk rows for a single document, keyed by documentId rather than by exam
        /// session.
        /// </summary>
        public void GetAllDataChunksForUploadingLastAttempt(int documentId, out DataSet data)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        data = null;

                        command.CommandText = Properties.DataScripts.getAllUploadedChunksLastAttempt;

                        command.Parameters.AddWithValue("@documentId", documentId);

                        if (_conn.State != ConnectionState.Open)
                        {
                            _conn.Open();
                        }

                        command.Connection = _conn;

                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        data = new DataSet();
                        adapter.Fill(data);
                    }
                    catch (SQLiteException sqlEx)
                    {
                        string errorDetails = sqlEx.Message;

                        if (sqlEx.InnerException != null)
                        {
                            errorDetails += sqlEx.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(errorDetails, "DataBaseQueries.GetAllDataChunksForUploadingLastAttempt",
                            "While trying to fetch all uploaded chunks which are not synced", (int)ErrorMessages.eContactAdministrator);

                        throw new CCoreException(EErrorCodes.eCannotAccessDataStore);
                    }
                }
            }
        }

        public void GetAllDocumentsForUploadingAndSetSyncingState(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                // The DataSet is created before the try, so the out parameter is already set when
                // the transaction starts.
                data = new DataSet();
                SQLiteTransaction mytransaction = null;

                try
                {
                    ConnectionState stateConn = _conn.State;
                    if (stateConn != ConnectionState.Open)
                    {
                        _conn.Open();
                    }

                    // One transaction covers the read and every status update, so no document can
                    // be marked syncing unless the whole batch commits.
                    mytransaction = _conn.BeginTransaction();

                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Connection = _conn;
                        // Each command must be bound to the transaction explicitly so that it
                        // takes part in it.
                        command.Transaction = mytransaction;
                        command.Parameters.AddWithValue("@examSessionId", examSessionId);
                        command.CommandText = Properties.DataScripts.getAllUploadedDocuments;

                        using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                        {
                            adapter.Fill(data);
                        }
                    }

                    // With no tables or no rows the update loop is skipped, but the empty
                    // transaction is still committed.
                    if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in data.Tables[0].Rows)
                        {
                            // The script's result must contain a docId column; a missing column or
                            // a value that cannot be converted throws, which leads to the rollback
                            // below.
                            int docId = Convert.ToInt32(row["docId"]);

                            using (SQLiteCommand command = new SQLiteCommand())
                            {
                                command.Connection = _conn;
                                command.Transaction = mytransaction;
                                command.CommandText = Properties.DataScripts.setDocumentSyncingState;
                                command.Parameters.AddWithValue("@examSessionId", examSessionId);
                                command.Parameters.AddWithValue("@docId", docId);
                                // One update runs per row, so three pending documents mean three
                                // setDocumentSyncingState statements in the same transaction.
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    // Commit runs only after every row has been marked.
                    mytransaction.Commit();
                }
                catch (Exception ex)
                {
                    // mytransaction is null if opening the connection or starting the transaction
                    // failed, and then there is nothing to roll back.
                    if(mytransaction != null)
                    {
                        mytransaction.Rollback();
                    }

                    // Unlike the other methods, this catch takes any exception type, and only the
                    // outer message is logged.
                    Logger.GetInstance().LogCriticalError("Unable to get all documents for uploading - " + ex.Message, "DataBaseQueries.GetAllDocumentsForUploadingAndSetSyncingState",
                      "While trying to get all documents for uploading", (int)ErrorMessages.eContactAdministrator);
                    // A bare throw rethrows the original exception with its stack intact rather
                    // than wrapping it in CCoreException.
                    throw;
                }
            }     
        }

        /// <summary>
        /// Sets the upload state of the document and returns the number of rows affected
        /// </summary>
        public string SetUploadedDocumentState(int examSessionId, int documentId, int centralDocId)
        {
            // Records the central document id against a local document and returns the affected
            // row count as text.
            lock (_threadLocker)
            {
                SQLiteCommand command = new SQLiteCommand();
                string docId = string.Empty;
                int rowsAffected = -1;

                try
                {
                    command.CommandText = Properties.DataScripts.setUploadedDocumentState;

                    // The variable names do not match the bindings: sqlParamDocId is bound as
                    // @centralDocId to centralDocId, and sqlParamCenteralDocId is bound as
                    // @centralId to the constant -1.
                    SQLiteParameter sqlParamDocId = new SQLiteParameter("@centralDocId", DbType.Int32);
                    SQLiteParameter sqlParamCenteralDocId = new SQLiteParameter("@centralId", DbType.Int32);
                    SQLiteParameter sqlParamExamSessionId = new SQLiteParameter("@examSessionId", DbType.Int32);
                    SQLiteParameter sqlParamDocumentId = new SQLiteParameter("@documentId", DbType.Int32);

                    sqlParamCenteralDocId.Value = -1;
                    sqlParamDocId.Value = centralDocId;
                    sqlParamExamSessionId.Value = examSessionId;
                    sqlParamDocumentId.Value = documentId;

                    // Parameters are matched by name, so the order in which they are added does
                    // not matter to the script.
                    command.Parameters.Add(sqlParamCenteralDocId);
                    command.Parameters.Add(sqlParamDocId);
                    command.Parameters.Add(sqlParamExamSessionId);
                    command.Parameters.Add(sqlParamDocumentId);

                    if (_conn.State != ConnectionState.Open)
                    {
                        _conn.Open();
                    }

                    command.Connection = _conn;
                    rowsAffected = command.ExecuteNonQuery();
                    // The count is returned as a string; for example, one matching row gives "1"
                    // and no match gives "0", while string.Empty is only the starting value.
                    docId = rowsAffected.ToString();
                }
                catch (SQLiteException sqlEx)
                {
                    string errorDetails = sqlEx.Message;

                    if (sqlEx.InnerException != null)
                    {
                        errorDetails += sqlEx.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError("Unable to set upload document state - " + errorDetails, "DataBaseQueries.SetUploadedDocumentState",
                        "While trying to set document upload state", (int)ErrorMessages.eContactAdministrator);

                    // This failure throws eErrorProcessingResponses, not the
                    // eCannotAccessDataStore code the read methods use.
                    throw new CCoreException(EErrorCodes.eErrorProcessingResponses);
                }
                finally
                {
                    command.Dispose();
                }

                return docId;
            }
        }

    }
}
