/*
 * Stores, renames, counts and lists uploaded documents and audio chunks for an item within an exam
 * session, by running SQL scripts from DataScripts against the SQLite connection _conn that this
 * partial class shares. Each write or count builds a new parameterized SQLiteCommand inside a lock
 * on _threadLocker, opens _conn only when it is closed, and attaches it just before executing.
 * SQLite failures are logged as critical errors, using the exception message plus any inner
 * message and a numeric code, and then replaced by a CCoreException that carries only a database
 * error code. The two list methods pass their script to GetData instead of building a command
 * here.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData
    {
        /// <summary>
        /// Writes a document row with the same replace script as ReplaceUploadedDocument, but takes
        /// the upload time from the caller, binds through AddWithValue, and returns the
        /// ExecuteNonQuery affected-row count as an int.
        /// </summary>
        public int UpdateDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document, DateTime uploadeddate)
        {
            // The lock spans opening, binding and executing, so threads sharing _conn cannot
            // interleave their use of it.
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        cmd.CommandText = DataScripts.replaceUploadedDocument;

                        cmd.Parameters.AddWithValue("@docid", docId);
                        cmd.Parameters.AddWithValue("@itemid", itemId);
                        cmd.Parameters.AddWithValue("@examsessionid", examSessionId);
                        cmd.Parameters.AddWithValue("@name", userFileName);
                        // A null document binds as SQL NULL through DBNull; the cast to object
                        // gives both operands of ?? a common type.
                        cmd.Parameters.AddWithValue("@data", document ?? (object)DBNull.Value);
                        cmd.Parameters.AddWithValue("@uploadeddate", uploadeddate);
                        // Every document write in this file passes folder id -1: here, in
                        // ReplaceUploadedDocument and in RenameDocuments.
                        cmd.Parameters.AddWithValue("@folderid", -1);

                        // Only a Closed connection is reopened. The reader in GetNumberofDocuments
                        // closes _conn when it closes, so after a count the next call here reopens
                        // the connection.
                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        cmd.Connection = _conn;

                        // Only SQLiteException is caught below, so any other exception from this
                        // block propagates without being logged.
                        return cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        var errorDescription = e.Message;

                        if(e.InnerException != null)
                        {
                            // The inner message is appended directly, with no separator between
                            // the two texts.
                            errorDescription += e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Unable to Replace Uploaded Document in SQL Database: " + errorDescription, nameof(DataBaseQueries), nameof(UpdateDocument), 1188);
                        // Callers receive only the error code; the message text exists only in the
                        // log.
                        throw new CCoreException(EErrorCodes.EErrorDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one audio chunk row through uploadNewAudioChunk, keyed by document id, attempt
        /// and chunk id, with string content and an integer state. It returns the affected-row
        /// count and follows the same lock, open and error pattern under log code 1189.
        /// </summary>
        public int InsertAudioChunk(int documentId, int attempt, int chunkId, string content, int state)
        {
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        cmd.CommandText = DataScripts.uploadNewAudioChunk;

                        cmd.Parameters.AddWithValue("@documentid", documentId);
                        cmd.Parameters.AddWithValue("@attempt", attempt);
                        cmd.Parameters.AddWithValue("@chunkid", chunkId);
                        cmd.Parameters.AddWithValue("@content", content);
                        cmd.Parameters.AddWithValue("@state", state);

                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        cmd.Connection = _conn;

                        return cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        var errorDescription = e.Message;

                        if (e.InnerException != null)
                        {
                            errorDescription += e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Unable to Insert Uploaded Document Audio Chunk into SQL Database: " + errorDescription, nameof(DataBaseQueries), nameof(InsertAudioChunk), 1189);
                        throw new CCoreException(EErrorCodes.EErrorDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// Like UpdateDocument, but it stamps the row with the current local time instead of a
        /// caller value and returns the affected-row count as a string.
        /// </summary>
        public string ReplaceUploadedDocument(int docId, string itemId, int examSessionId, string userFileName, byte[] document) 
        {
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    // The initial empty string is never returned: the try either assigns the count
                    // or one of the two catches throws.
                    var result = string.Empty;

                    try
                    {
                        cmd.CommandText = DataScripts.replaceUploadedDocument;

                        // Each parameter gets an explicit DbType here, whereas UpdateDocument lets
                        // AddWithValue infer the types.
                        var idParm = new SQLiteParameter("@docid", DbType.Int32) { Value = docId };
                        cmd.Parameters.Add(idParm);

                        var itemIdParm = new SQLiteParameter("@itemid", DbType.String) { Value = itemId };
                        cmd.Parameters.Add(itemIdParm);

                        var messageidParm = new SQLiteParameter("@folderid", DbType.Int32) { Value = -1 };
                        cmd.Parameters.Add(messageidParm);

                        var esIdParm = new SQLiteParameter("@examsessionid", DbType.Int32) { Value = examSessionId };
                        cmd.Parameters.Add(esIdParm);

                        var nameParm = new SQLiteParameter("@name", DbType.String) { Value = userFileName };
                        cmd.Parameters.Add(nameParm);

                        var dataParm = new SQLiteParameter("@data", DbType.Binary) { Value = document };
                        cmd.Parameters.Add(dataParm);

                        // The upload time is read from the local clock when the command is built
                        // and bound as text with millisecond precision.
                        var uploadeddate = new SQLiteParameter("@uploadeddate", DbType.DateTime) { Value = DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss.fff", CultureInfo.CurrentCulture) };
                        cmd.Parameters.Add(uploadeddate);

                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        cmd.Connection = _conn;

                        result = cmd.ExecuteNonQuery().ToString();
                    }
                    catch (SQLiteException e)
                    {
                        var errorDescription = e.Message;

                        if(e.InnerException != null)
                        {
                            errorDescription += e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Unable to Replace Uploaded Document in SQL Database: " + errorDescription, nameof(DataBaseQueries), nameof(ReplaceUploadedDocument), 1190);
                        throw new CCoreException(EErrorCodes.EErrorDatabase);
                    }
                    catch (Exception e)
                    {
                        // Any non-SQLite exception is logged with its own message only, under code
                        // 563, and converted to the same CCoreException.
                        Logger.GetInstance().LogCriticalError("Unable to Replace Uploaded Document in SQL Database: " + e.Message, nameof(DataBaseQueries), nameof(ReplaceUploadedDocument), 563);
                        throw new CCoreException(EErrorCodes.EErrorDatabase);
                    }
                    finally
                    {
                        cmd.Dispose();
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The result comes back through GetData using getUploadedDocuments.
        /// GetDocumentListForItemHtml differs only in passing getUploadedDocumentsHtml.
        /// </summary>
        public void GetDocumentListForItem(string itemId, int examSessionId, out DataSet data)
        {
            GetData(itemId, examSessionId, DataScripts.getUploadedDocuments, out data);
        }

        public void GetDocumentListForItemHtml(string itemId, int examSessionId, out DataSet data)
        {
            GetData(itemId, examSessionId, DataScripts.getUploadedDocumentsHtml, out data);
        }

        /// <summary>
        /// Returns the document count for an item in a session through the out parameter, which
        /// stays -1 when the query produces no row.
        /// </summary>
        public void GetNumberofDocuments(string itemId, int examSessionId, out int numberofDocuments)
        {
            SQLiteCommand commandDocuments = null;
            SQLiteDataReader dataReaderDocuments = null;

            lock (_threadLocker)
            {
                commandDocuments = new SQLiteCommand();
                // The sentinel -1 is set before the query runs, so it survives when Read never
                // returns true.
                numberofDocuments = -1;

                try
                {
                    commandDocuments.CommandText = DataScripts.getNumofUploadedDocuments;

                    var itemIdParm = new SQLiteParameter("@itemid", DbType.String);
                    itemIdParm.Value = itemId;
                    commandDocuments.Parameters.Add(itemIdParm);

                    var examSessionParm = new SQLiteParameter("@examsessionid", DbType.Int32);
                    examSessionParm.Value = examSessionId;
                    commandDocuments.Parameters.Add(examSessionParm);

                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    commandDocuments.Connection = _conn;

                    // CommandBehavior.CloseConnection makes closing the reader also close _conn,
                    // so the shared connection ends up closed after every count.
                    dataReaderDocuments = commandDocuments.ExecuteReader(CommandBehavior.CloseConnection);

                    // When several rows come back, each one overwrites the value, so the first
                    // column of the last row read is kept.
                    while (dataReaderDocuments.Read())
                    {
                        var rawDocuments = dataReaderDocuments[0];
                        // Convert.ToInt32 accepts the numeric column value. A DBNull value would
                        // raise InvalidCastException, which the SQLiteException catch below does
                        // not handle.
                        numberofDocuments = Convert.ToInt32(dataReaderDocuments[0]);
                    }

                    dataReaderDocuments.Close();
                }
                catch (SQLiteException e)
                {
                    var errorDescription = e.Message;

                    if(e.InnerException != null)
                    {
                        errorDescription += e.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(errorDescription, nameof(DataBaseQueries), nameof(GetDocumentListForItem), 1191);
                    // This path uses EErrorDatabaseSelectData rather than the EErrorDatabase code
                    // that the write methods use.
                    throw new CCoreException(EErrorCodes.EErrorDatabaseSelectData);
                }
                finally
                {
                    // The finally releases the command and, when one was created, the reader,
                    // whether the query succeeded or threw. The null check covers a failure before
                    // ExecuteReader returned.
                    commandDocuments.Dispose();

                    if (dataReaderDocuments != null)
                    {
                        dataReaderDocuments.Close();
                        dataReaderDocuments.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Renames an item document
        /// </summary>
        /// <param name="itemId">The identifier</param>
        /// <param name="examSessionId">The exam session ID</param>
        /// <param name="documentId">The doc ID</param>
        /// <param name="newDocName">Name of the new document</param>
        /// <returns>The number of rows affected</returns>
        public string RenameDocuments(string itemId, int examSessionId, int documentId, string newDocName) 
        {
            // Uses the same lock-guarded pattern as the writes, so a rename cannot run while
            // another thread is using _conn.
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    var result = string.Empty;

                    try
                    {
                        // The rename script gets the item id, session id, document id and new
                        // name, plus the fixed folder id -1 used by the other writes.
                        cmd.CommandText = DataScripts.renameUploadedDocument;

                        var idParm = new SQLiteParameter("@itemid", DbType.String) { Value = itemId };
                        cmd.Parameters.Add(idParm);

                        var esIdParm = new SQLiteParameter("@examsessionid", DbType.Int32) { Value = examSessionId };
                        cmd.Parameters.Add(esIdParm);

                        var docIdParm = new SQLiteParameter("@docid", DbType.Int32) { Value = documentId };
                        cmd.Parameters.Add(docIdParm);

                        var nameParm = new SQLiteParameter("@name", DbType.String) { Value = newDocName };
                        cmd.Parameters.Add(nameParm);

                        var folderparm = new SQLiteParameter("@folderid", DbType.Int32) { Value = -1 };
                        cmd.Parameters.Add(folderparm);

                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        cmd.Connection = _conn;

                        // The count is returned as text, for example "1" when the script changes
                        // one row and "0" when it changes none.
                        result = cmd.ExecuteNonQuery().ToString();
                    }
                    catch (SQLiteException e)
                    {
                        var errorDescription = e.Message;

                        if(e.InnerException != null)
                        {
                            errorDescription += e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError("Unable to Rename Uploaded Document in SQL Database: " + errorDescription, nameof(DataBaseQueries), nameof(RenameDocuments), 1192);
                        throw new CCoreException(EErrorCodes.EErrorDatabase);
                    }
                    finally
                    {
                        cmd.Dispose();
                    }
                        
                    return result;
                }
            }
        }
    }
}
