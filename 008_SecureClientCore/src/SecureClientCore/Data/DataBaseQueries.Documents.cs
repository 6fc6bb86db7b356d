/*
 * Inserts audio chunks into a local SQLite database and replaces, renames, soft-marks, lists and
 * counts the uploaded documents stored there, all over the one shared connection _conn. Each
 * method that runs SQL here takes _threadLocker first, builds a new SQLiteCommand whose text comes
 * from DataScripts, binds named parameters, opens _conn only when it is closed, and executes.
 * Write methods return the ExecuteNonQuery row count, and the document writes return it as text.
 * SQLite failures are logged as critical with a method name and numeric tag, then rethrown as
 * CCoreException carrying only an error code. The two list methods differ only in the script they
 * pass to the shared GetDocumentListForItem overload.
 */
using SecureClientCore.Data.FileStorage;

using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

using SecureClientCore.Local;
using SecureClientCore.Model.Html;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Utility.MetaServer;
using SecureClientCore.Logging;
using SecureClientCore.Model.TakeExam;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    /// <summary>
    /// This class contains the functions used
    /// to talk to the database.
    /// </summary>
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Returns the number of rows the uploadNewAudioChunk script changed, for example 1 when
        /// one chunk row is written. Only SQLiteException is translated into CCoreException; any
        /// other exception, such as one from opening the connection in a state other than SQLite's
        /// own errors, leaves the method unchanged.
        /// </summary>
        public int InsertAudioChunk(int documentId, int attempt, int chunkId, string content, int state)
        {
            // The lock serializes every use of the shared _conn, so two threads cannot both see it
            // closed and open it, or run commands on it at the same time.
            lock (_threadLocker)
            {
                using (var insertAudioChunkCommand = new SQLiteCommand())
                {
                    try
                    {
                        // Parameters are bound by name, so the order of these AddWithValue calls
                        // does not matter, but each name must match a placeholder in the script.
                        insertAudioChunkCommand.CommandText = DataScripts.uploadNewAudioChunk;
                        insertAudioChunkCommand.Parameters.AddWithValue("@state", state);
                        insertAudioChunkCommand.Parameters.AddWithValue("@chunk_id", chunkId);
                        insertAudioChunkCommand.Parameters.AddWithValue("@document_id", documentId);
                        insertAudioChunkCommand.Parameters.AddWithValue("@attempt", attempt);
                        insertAudioChunkCommand.Parameters.AddWithValue("@content", content);

                        // Only a Closed connection is opened; a connection in any other state,
                        // such as Broken, is used as is and any failure surfaces from
                        // ExecuteNonQuery into the catch below.
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        // The connection is attached only after it is known to be open, because
                        // the command is created without one.
                        insertAudioChunkCommand.Connection = _conn;

                        var result = insertAudioChunkCommand.ExecuteNonQuery();
                        return result;
                    }
                    catch (SQLiteException ex)
                    {
                        // The inner exception's message is appended with no separator, so the
                        // logged text runs the two messages together.
                        var sMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError($"DataBaseQueries.InsertAudioChunk(). SQLite Database threw an exception. Message Details :{sMessage}",
                            "SecureClientResource/DataClasses/DataBaseQueries.cs",
                            nameof(this.InsertAudioChunk), 1095);
                        // The original exception is not attached, so its message survives only in
                        // the log entry written just above.
                        throw new CCoreException(EErrorCodes.DatabaseError);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the stored bytes, user file name and modified time of document docId for this
        /// item and session, always binding status -1. The row count comes back as text, for
        /// example "1" when one row matched and "0" when none did.
        /// </summary>
        public string ReplaceUploadedDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document)
        {
            lock (_threadLocker)
            {
                using (var replaceUploadedDocumentCommand = new SQLiteCommand())
                {
                    string sNumberofDocs = string.Empty;
                    try
                    {
                        replaceUploadedDocumentCommand.CommandText = DataScripts.replaceUploadedDocument;

                        var documentIdParameter = new SQLiteParameter("@doc_id", System.Data.DbType.Int32);
                        // Declared as Binary so the byte array is stored as a blob rather than
                        // converted to text.
                        var documentParameter = new SQLiteParameter("@document", System.Data.DbType.Binary);
                        var userfilenameParameter = new SQLiteParameter("@user_file_name", System.Data.DbType.String);
                        var notificationIdParameter = new SQLiteParameter("@notification_id", System.Data.DbType.Int32);
                        var itemIdParameter = new SQLiteParameter("@item_id", System.Data.DbType.String);
                        var lastModifiedParameter = new SQLiteParameter("@file_last_modified", System.Data.DbType.String);
                        var statusParameter = new SQLiteParameter("@status", System.Data.DbType.Int32);

                        // The Add order differs from the declaration order; the values bind by
                        // their @names, so only the names must match the script.
                        replaceUploadedDocumentCommand.Parameters.Add(itemIdParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(userfilenameParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(statusParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(notificationIdParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(lastModifiedParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(documentIdParameter);
                        replaceUploadedDocumentCommand.Parameters.Add(documentParameter);

                        itemIdParameter.Value = itemId;
                        userfilenameParameter.Value = userFileName;
                        // The exam session id is bound under the @notification_id name that the
                        // script expects.
                        notificationIdParameter.Value = examSessionId;
                        // Local time, not UTC, in a 24-hour pattern, so 2:05:09 PM is written with
                        // the time part "14:05:09". In a custom .NET format ':' is the culture's
                        // time separator, so the stored text follows the machine's current
                        // culture.
                        lastModifiedParameter.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                        documentIdParameter.Value = docId;
                        statusParameter.Value = -1;
                        documentParameter.Value = document;
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        replaceUploadedDocumentCommand.Connection = _conn;

                        var result = replaceUploadedDocumentCommand.ExecuteNonQuery();
                        sNumberofDocs = result.ToString();
                        return sNumberofDocs;
                    }
                    catch (SQLiteException ex)
                    {
                        var sMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError($"DataBaseQueries.ReplaceUploadedDocument(). SQLite Database threw an exception. Message Details :{sMessage}",
                            "SecureClientResource/DataClasses/DataBaseQueries.cs",
                            nameof(this.ReplaceUploadedDocument), 1096);
                        throw new CCoreException(EErrorCodes.DatabaseError);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogCriticalError($"DataBaseQueries.ReplaceUploadedDocument(). SQLite Database threw an exception. Message Details :{ex.Message}",
                          "SecureClientResource/DataClasses/DataBaseQueries.cs",
                          nameof(this.ReplaceUploadedDocument), 420);
                        throw new CCoreException(EErrorCodes.DatabaseError);
                    }
                    finally
                    {
                        replaceUploadedDocumentCommand.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Fills data with the rows returned by the getUploadedDocuments script for this item and
        /// session.
        /// </summary>
        public void GetDocumentListForItem(string itemId, int examSessionId, out DataSet data)
        {
            GetDocumentListForItem(itemId, examSessionId, DataScripts.getUploadedDocuments, out data);
        }

        /// <summary>
        /// Same lookup as above, but running the getUploadedDocumentsHtml script instead.
        /// </summary>
        public void GetDocumentListForItemHtml(string itemId, int examSessionId, out DataSet data)
        {
            GetDocumentListForItem(itemId, examSessionId, DataScripts.getUploadedDocumentsHtml, out data);
        }

        /// <summary>
        /// Reports through numberofDocuments the first column of the getNumofUploadedDocuments
        /// result. It starts at -1 and stays -1 when the query returns no rows; if it returns
        /// several rows, the last one wins. A NULL in that column makes Convert.ToInt32 throw
        /// InvalidCastException, which is not caught here and leaves the method without being
        /// wrapped.
        /// </summary>
        public void GetNumberofDocuments(string itemId, int examSessionId, out int numberofDocuments)
        {
            lock (_threadLocker)
            {
                using (var getDocumentListForItemCommand = new SQLiteCommand())
                {
                    // Declared outside the try so the finally block can close the reader even when
                    // ExecuteReader or Read throws.
                    SQLiteDataReader reader = null;
                    numberofDocuments = -1;

                    try
                    {
                        getDocumentListForItemCommand.CommandText = DataScripts.getNumofUploadedDocuments;

                        // Despite its variable name, this parameter carries the item id.
                        var documentIdParameter = new SQLiteParameter("@item_id", System.Data.DbType.String);
                        var notificationIdParameter = new SQLiteParameter("@notification_id", System.Data.DbType.Int32);

                        getDocumentListForItemCommand.Parameters.Add(documentIdParameter);
                        getDocumentListForItemCommand.Parameters.Add(notificationIdParameter);

                        documentIdParameter.Value = itemId;
                        notificationIdParameter.Value = examSessionId;

                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        getDocumentListForItemCommand.Connection = _conn;
                        reader = getDocumentListForItemCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            reader[0].ToString();
                            numberofDocuments = Convert.ToInt32(reader[0]);
                        }
                        reader.Close();
                        return;
                    }
                    catch (SQLiteException ex)
                    {
                        var sMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(sMessage,
                            "SecureClientResource/DataClasses/DataBaseQueries.cs",
                            nameof(this.GetNumberofDocuments), 1097);
                        // Counting failures use their own error code, DocumentCountFailed, and the
                        // log entry holds only the raw SQLite message, without the method prefix
                        // the other methods add.
                        throw new CCoreException(EErrorCodes.DocumentCountFailed);
                    }
                    finally
                    {
                        // Closing the reader here covers the exception path; on success it was
                        // already closed before the return.
                        getDocumentListForItemCommand.Dispose();

                        if(reader != null)
                        {
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the user file name of document documentId within this item and session to
        /// newDocName, binding status -1, and returns the affected row count as text, "0" when no
        /// row matched. Only SQLiteException is wrapped; other exceptions propagate unchanged.
        /// </summary>
        public string RenameDocuments(string itemId, int examSessionId, int documentId, string newDocName)
        {
            lock (_threadLocker)
            {
                using (var renameUploadedDocumentCommand = new SQLiteCommand())
                {
                    string sNumberofDocs = string.Empty;
                    try
                    {
                        renameUploadedDocumentCommand.CommandText = DataScripts.renameUploadedDocument;

                        // The variable names are crossed: documentIdParameter carries the new file
                        // name and documentParameter carries the document id. Binding is by the
                        // @name, so the values reach the correct placeholders.
                        var documentIdParameter = new SQLiteParameter("@user_file_name", System.Data.DbType.String);
                        var documentParameter = new SQLiteParameter("@doc_id", System.Data.DbType.Int32);
                        var itemIdParameter = new SQLiteParameter("@item_id", System.Data.DbType.String);
                        var statusParameter = new SQLiteParameter("@status", System.Data.DbType.Int32);
                        var notificationIdParameter = new SQLiteParameter("@notification_id", System.Data.DbType.Int32);

                        renameUploadedDocumentCommand.Parameters.Add(documentIdParameter);
                        renameUploadedDocumentCommand.Parameters.Add(documentParameter);
                        renameUploadedDocumentCommand.Parameters.Add(itemIdParameter);
                        renameUploadedDocumentCommand.Parameters.Add(statusParameter);
                        renameUploadedDocumentCommand.Parameters.Add(notificationIdParameter);

                        itemIdParameter.Value = itemId;
                        documentIdParameter.Value = newDocName;
                        documentParameter.Value = documentId;
                        // The same status value -1 is bound here as in ReplaceUploadedDocument.
                        statusParameter.Value = -1;
                        notificationIdParameter.Value = examSessionId;
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        renameUploadedDocumentCommand.Connection = _conn;

                        var result = renameUploadedDocumentCommand.ExecuteNonQuery();
                        sNumberofDocs = result.ToString();
                        return sNumberofDocs;
                    }
                    catch (SQLiteException ex)
                    {
                        var sMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sMessage += ex.InnerException.Message;
                        }

                        // The log entry's method field comes from nameof, so it records
                        // RenameDocuments with tag 1099.
                        Logger.GetInstance().LogCriticalError($"DataBaseQueries.replaceUploadedDocument(). SQLite Database threw an exception. Message Details :{sMessage}",
                            "SecureClientResource/DataClasses/DataBaseQueries.cs",
                            nameof(this.RenameDocuments), 1099);
                        throw new CCoreException(EErrorCodes.DatabaseError);
                    }
                    finally
                    {
                        renameUploadedDocumentCommand.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the deleteUploadedDocument script for one document of this item and session,
        /// binding status 4 alongside the ids, and returns the ExecuteNonQuery count as text, "0"
        /// when nothing matched. Only SQLiteException is wrapped into CCoreException.
        /// </summary>
        public string DeleteDocument(string itemId, int examSessionId, int documentId)
        {
            lock (_threadLocker)
            {
                using (var deleteUploadedDocumentCommand = new SQLiteCommand())
                {
                    string sNumberofDocs = string.Empty;
                    try
                    {
                        deleteUploadedDocumentCommand.CommandText = DataScripts.deleteUploadedDocument;

                        // documentIdParameter holds the item id, while documentIDParameter,
                        // differing only in letter case, holds the document id.
                        var documentIdParameter = new SQLiteParameter("@item_id", System.Data.DbType.String);
                        var notificationIdParameter = new SQLiteParameter("@notification_id", System.Data.DbType.Int32);
                        var documentIDParameter = new SQLiteParameter("@doc_id", System.Data.DbType.Int32);
                        var statusParameter = new SQLiteParameter("@status", System.Data.DbType.Int32);

                        deleteUploadedDocumentCommand.Parameters.Add(documentIdParameter);
                        deleteUploadedDocumentCommand.Parameters.Add(notificationIdParameter);
                        deleteUploadedDocumentCommand.Parameters.Add(documentIDParameter);
                        deleteUploadedDocumentCommand.Parameters.Add(statusParameter);

                        documentIdParameter.Value = itemId;
                        notificationIdParameter.Value = examSessionId;
                        documentIDParameter.Value = documentId;
                        // Unlike rename and replace, which bind -1, this method binds the status
                        // value 4.
                        statusParameter.Value = 4;


                        // The connection check happens after all parameters are bound, so the
                        // shared connection is opened only once the command is fully built.
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        deleteUploadedDocumentCommand.Connection = _conn;

                        var result = deleteUploadedDocumentCommand.ExecuteNonQuery();
                        sNumberofDocs = result.ToString();
                        return sNumberofDocs;
                    }
                    catch (SQLiteException ex)
                    {
                        var sMessage = ex.Message;
                        if (ex.InnerException != null)
                        {
                            sMessage += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError($"DataBaseQueries.deleteDocument(). SQLite Database threw an exception. Message Details :{sMessage}",
                            "SecureClientResource/DataClasses/DataBaseQueries.cs",
                            nameof(this.DeleteDocument), 1100);
                        throw new CCoreException(EErrorCodes.DatabaseError);
                    }
                    finally
                    {
                        deleteUploadedDocumentCommand.Dispose();
                    }
                }
            }
        }
    }
}
