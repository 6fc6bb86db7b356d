/*
 * Reads and updates a local SQLite store of documents and data chunks queued for upload. Every
 * method takes the shared _threadLocker lock, opens the shared _conn only when it is closed, binds
 * its arguments to a SQL script from DataScripts and runs it, and leaves the connection open for
 * the next call. SQLite failures are logged with the inner exception message appended and then
 * rethrown as a CCoreException that carries only an error code. The last method reads the pending
 * documents and marks each one as syncing inside a single transaction, so either every mark is
 * committed or none is.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Removes the row matching the item, exam session and document, and returns how many rows
        /// were affected as a string. For example, it returns "1" when one row matched and "0" when
        /// nothing matched. The empty-string default is never returned, because a failure throws
        /// instead of returning.
        /// </summary>
        public string DeleteDocument(string itemId, int examSessionId, int documentId)
        {
            // The lock serializes use of the shared connection, so two threads cannot run commands
            // on _conn at the same time.
            lock (_threadLocker)
            {
                var sQLiteCommand = new SQLiteCommand();

                var numberOfdeletedRows = string.Empty;
                try
                {
                    sQLiteCommand.CommandText = DataScripts.deleteUploadedDocument;
                    var itemIdparameter = new SQLiteParameter("@ItemId", DbType.String);
                    var examSessionIdparameter = new SQLiteParameter("@ExamSessionId", DbType.Int32);
                    var docIdparameter = new SQLiteParameter("@DocId", DbType.Int32);

                    sQLiteCommand.Parameters.Add(itemIdparameter);
                    sQLiteCommand.Parameters.Add(examSessionIdparameter);
                    sQLiteCommand.Parameters.Add(docIdparameter);
                    itemIdparameter.Value = itemId;
                    examSessionIdparameter.Value = examSessionId;
                    docIdparameter.Value = documentId;
                    // The connection is opened lazily and is not closed at the end of the method,
                    // so later queries reuse it.
                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    sQLiteCommand.Connection = _conn;
                    // ExecuteNonQuery returns the number of rows the delete script changed.
                    var result = sQLiteCommand.ExecuteNonQuery();
                    numberOfdeletedRows = result.ToString();
                }
                catch (SQLiteException ex)
                {
                    // The inner exception message is appended with no separator so that the log
                    // keeps both messages.
                    var exceptionMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        exceptionMessage += ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError($"Deleting uploaded document failed with: {exceptionMessage}", this.GetType().ToString(), "DeleteDocument", (int)EErrorCodes.DELETE_UPLOADED_DOCUMENT_FAILED);
                    // Callers get only the error code. The SQLite details are kept in the log and
                    // are not attached to the thrown exception.
                    throw new CCoreException(EErrorCodes.CONTENT_INITIALIZATION_FAILED);
                }
                finally
                {
                    // The command is disposed on both the success path and the failure path.
                    sQLiteCommand.Dispose();
                }

                return numberOfdeletedRows;
            }
        }

        /// <summary>
        /// Reports the first column of the script's single result row through the out parameter. If
        /// the query returns no row, the value stays at -1, so callers can tell a missing result
        /// apart from a real zero.
        /// </summary>
        public void GetNumberofUploadedItems(int docId, string itemId, int examSessionId, out int numberofDocuments)
        {
            lock (_threadLocker)
            {
                SQLiteCommand sQLiteCommand = null;
                SQLiteDataReader result = null;
                // -1 is the sentinel for "no row returned". It is assigned before the try block so
                // that the out parameter is always set when the method returns normally.
                numberofDocuments = -1;
                try
                {
                    sQLiteCommand = new SQLiteCommand();


                    sQLiteCommand.CommandText = DataScripts.getNumofUploadedDocuments;
                    var itemIdparameter = new SQLiteParameter("@itemid", DbType.String);
                    var examSessionIdparameter = new SQLiteParameter("@examsessionid", DbType.Int32);
                    var docIdparameter = new SQLiteParameter("@DocId", DbType.Int32);
                    sQLiteCommand.Parameters.Add(itemIdparameter);
                    sQLiteCommand.Parameters.Add(examSessionIdparameter);
                    sQLiteCommand.Parameters.Add(docIdparameter);

                    itemIdparameter.Value = itemId;
                    examSessionIdparameter.Value = examSessionId;
                    docIdparameter.Value = docId;
                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    sQLiteCommand.Connection = _conn;
                    // SingleRow tells the provider that only one row is expected. The loop below
                    // therefore normally runs at most once, and if more rows did arrive, the last
                    // value read would win.
                    result = sQLiteCommand.ExecuteReader(CommandBehavior.SingleRow);
                    while (result.Read())
                    {
                        // A DBNull in the first column makes Convert.ToInt32 throw
                        // InvalidCastException. The SQLiteException handler below does not catch
                        // it, so it reaches the caller unlogged.
                        numberofDocuments = Convert.ToInt32(result[0], CultureInfo.CurrentCulture);
                    }

                    // Closing the reader here releases it before the early return. The finally
                    // block closes and disposes it again to cover the paths where an exception
                    // skipped this line.
                    result.Close();
                    return;
                }
                catch (SQLiteException ex)
                {
                    var exceptionMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        exceptionMessage += ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(exceptionMessage, this.GetType().ToString(), "GetNumberofUploadedDocuments", (int)EErrorCodes.COMMAND_INITIALIZATION_FAILED);
                    throw new CCoreException(EErrorCodes.QUERY_INITIALIZATION_FAILED);
                }
                finally
                {
                    // The finally block runs after the return statement, so the command and reader
                    // are released on every path.
                    sQLiteCommand.Dispose();
                    if (result != null)
                    {
                        result.Close();
                        result.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Loads a stored file's bytes into myFileContent and returns a status text instead of
        /// throwing when nothing matches. The caller checks the returned text or the array for null
        /// to learn whether the file was found.
        /// </summary>
        public string GetUploadedDocument(string itemId, int examSessionId, int docId, ref byte[] myFileContent)
        {
            lock (_threadLocker)
            {
                var fileContents = string.Empty;
                var sQLiteCommand = new SQLiteCommand();
                try
                {
                    sQLiteCommand.CommandText = DataScripts.getUploadedDocumentContents;
                    var itemIdparameter = new SQLiteParameter("@ItemId", DbType.String);
                    var examSessionIdparameter = new SQLiteParameter("@ExamSessionId", DbType.Int32);
                    var docIdparameter = new SQLiteParameter("@DocId", DbType.Int32);

                    sQLiteCommand.Parameters.Add(itemIdparameter);
                    sQLiteCommand.Parameters.Add(examSessionIdparameter);
                    sQLiteCommand.Parameters.Add(docIdparameter);
                    itemIdparameter.Value = itemId;
                    examSessionIdparameter.Value = examSessionId;
                    docIdparameter.Value = docId;
                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    sQLiteCommand.Connection = _conn;
                    // ExecuteScalar returns the first column of the first row, or null when no row
                    // matched. The cast lets that null through to the check below.
                    myFileContent = (byte[])sQLiteCommand.ExecuteScalar();
                    if (myFileContent == null)
                    {
                        // The not-found message names all three keys so that the caller can report
                        // exactly which lookup failed. This method does not log it.
                        fileContents = $"Could not find content for itemId: {itemId} examSessionId: {examSessionId} and docId {docId}";
                    }
                    else
                    {
                        fileContents = "File found";
                    }
                }
                catch (SQLiteException ex)
                {
                    var exceptionMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        exceptionMessage += ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(exceptionMessage, this.GetType().ToString(), "GetUploadedDocument", (int)EErrorCodes.CONTENT_INITIALIZATION_FAILED);
                    throw new CCoreException(EErrorCodes.UNKNOWN_ERROR);
                }
                finally
                {
                    sQLiteCommand.Dispose();
                }

                return fileContents;
            }
        }

        /// <summary>
        /// Fills a DataSet with the result of the pending-documents script for one exam session.
        /// The adapter creates the tables, and the caller reads them from data[Tables].
        /// </summary>
        public void GetAllDocumentsForUploading(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                var sQLiteCommand = new SQLiteCommand();
                // The out parameter is set to null first so that it is definitely assigned before
                // the try block.
                data = null;

                try
                {
                    sQLiteCommand.CommandText = DataScripts.getAllUploadedDocuments;
                    var examSessionIdparameter = new SQLiteParameter("@ExamSessionId", DbType.Int32);
                    sQLiteCommand.Parameters.Add(examSessionIdparameter);
                    examSessionIdparameter.Value = examSessionId;
                    if (_conn.State == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    sQLiteCommand.Connection = _conn;
                    // The adapter runs the command on the shared connection, so the command needs
                    // its Connection set before Fill.
                    var adapter = new SQLiteDataAdapter(sQLiteCommand);
                    data = new DataSet();
                    adapter.Fill(data);
                }
                catch (SQLiteException ex)
                {
                    var exceptionMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        exceptionMessage += ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(exceptionMessage, this.GetType().ToString(), "GetAllUploadedDocuments", (int)EErrorCodes.CONTENT_INITIALIZATION_FAILED);
                    throw new CCoreException(EErrorCodes.UNKNOWN_ERROR);
                }
                finally
                {
                    sQLiteCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the same read-into-DataSet pattern, but uses the chunk script keyed by exam
        /// session. The using block disposes the command even when the catch block rethrows.
        /// </summary>
        public void GetAllDataChunksForUploadingByExamSessionId(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                using (var sQLiteCommand = new SQLiteCommand())
                {
                    data = null;
                    try
                    {
                        sQLiteCommand.CommandText = DataScripts.getAllUploadedChunksByExamSessionId;
                        // AddWithValue infers the parameter type from the int argument, which
                        // replaces the explicit DbType used in the methods above.
                        sQLiteCommand.Parameters.AddWithValue("@ExamSessionId", examSessionId);
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        sQLiteCommand.Connection = _conn;
                        var adapter = new SQLiteDataAdapter(sQLiteCommand);
                        data = new DataSet();
                        adapter.Fill(data);
                    }
                    catch (SQLiteException ex)
                    {
                        var exceptionMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(exceptionMessage, this.GetType().ToString(), "GetAllDataChunksForUploadingByExamSessionId", (int)EErrorCodes.CONTENT_INITIALIZATION_FAILED);
                        throw new CCoreException(EErrorCodes.UNKNOWN_ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pattern as the method above but keys the chunk script by document id.
        /// </summary>
        public void GetAllDataChunksForUploadingLastAttempt(int documentId, out DataSet data)
        {
            lock (_threadLocker)
            {
                using (var sQLiteCommand = new SQLiteCommand())
                {
                    data = null;
                    try
                    {
                        sQLiteCommand.CommandText = DataScripts.getAllUploadedChunksLastAttempt;
                        sQLiteCommand.Parameters.AddWithValue("@DocId", documentId);
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        sQLiteCommand.Connection = _conn;
                        var adapter = new SQLiteDataAdapter(sQLiteCommand);
                        data = new DataSet();
                        adapter.Fill(data);
                    }
                    catch (SQLiteException ex)
                    {
                        var exceptionMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            exceptionMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(exceptionMessage, this.GetType().ToString(), "GetAllDataChunksForUploading", (int)EErrorCodes.CONTENT_INITIALIZATION_FAILED);
                        throw new CCoreException(EErrorCodes.UNKNOWN_ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the session's pending documents and sets each one to the syncing state, all in one
        /// transaction. The documents the caller receives in data are therefore exactly the ones
        /// that were marked.
        /// </summary>
        public void GetAllDocumentsForUploadingAndSetSyncingState(int examSessionId, out DataSet data)
        {
            lock (_threadLocker)
            {
                // The DataSet is created up front so that the adapter can fill it inside the
                // transaction.
                data = new DataSet();

                SQLiteTransaction sQLiteTransaction = null;

                try
                {
                    // The open check happens before BeginTransaction because a transaction needs
                    // an open connection.
                    var state = _conn.State;

                    if (state == ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    sQLiteTransaction = _conn.BeginTransaction();


                    using (var sqLiteCommand = new SQLiteCommand())
                    {
                        sqLiteCommand.Connection = _conn;

                        sqLiteCommand.Parameters.AddWithValue("@ExamSessionId", examSessionId);

                        // The command must be enlisted in the transaction, so that the read sees
                        // the same state the updates below change.
                        sqLiteCommand.Transaction = sQLiteTransaction;

                        sqLiteCommand.CommandText = DataScripts.getAllUploadedDocuments;
                        using (var adapter = new SQLiteDataAdapter(sqLiteCommand))
                        {
                            adapter.Fill(data);
                        }
                    }

                    // When there are no tables or no rows, no update runs and the empty
                    // transaction is simply committed.
                    if (data.Tables.Count > 0 && data.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in data.Tables[0].Rows)
                        {
                            // The script's result must include a DocId column. A missing column or
                            // a null value throws here, and the catch block rolls back every
                            // earlier update.
                            var docId = Convert.ToInt32(row["DocId"]);
                            using (var command = new SQLiteCommand())
                            {
                                command.Connection = _conn;
                                command.CommandText = DataScripts.setDocumentSyncingState;
                                command.Parameters.AddWithValue("@ExamSessionId", examSessionId);
                                command.Parameters.AddWithValue("@DocId", docId);
                                command.Transaction = sQLiteTransaction;
                                // Runs one update per row. For example, rows with DocId 4, 7 and 9
                                // produce three updates, which the Commit below makes visible
                                // together.
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    sQLiteTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (sQLiteTransaction != null)
                    {
                        // The null check covers failures that happen before BeginTransaction, such
                        // as the connection failing to open, when there is nothing to roll back.
                        sQLiteTransaction.Rollback();
                    }

                    Logger.GetInstance().LogCriticalError($"Failed to get documents: {ex.Message}", this.GetType().ToString(), "GetAllDocumentsForUploadingAndSetSyncingState", (int)EErrorCodes.COMMAND_INITIALIZATION_FAILED);

                    // A bare throw rethrows the original exception with its stack trace intact.
                    // This differs from the other methods, which wrap failures in CCoreException.
                    throw;
                }
            }
        }
    }
}
