/*
 * Records upload state for documents and audio chunks in the local SQLite database, and looks up
 * the ids that link local documents to their central counterparts. Every method takes the shared
 * _threadLocker lock, opens the shared _conn connection if it is closed, binds parameters named by
 * the column-name constants, and runs SQL text taken from DataScripts. The two setters return the
 * affected-row count as a string. The three lookups return an id through an out parameter that
 * stays -1 when no row matches. A SQLiteException is logged with its inner message appended and
 * rethrown as a CCoreException carrying an error code; other exceptions pass through unlogged.
 */
namespace SecureClientCore.Data;

using System;
using System.Data.SQLite;
using SecureClientCore.Logging;
using SecureClientCore.Properties;

/// <summary>
/// Class holds general methods queries for the database.
/// </summary>
public partial class DataBaseQueries : DataBase, IData, IDisposable
{
    /// <summary>
    /// Marks a document of an exam session as uploaded by storing its central id. It returns the
    /// ExecuteNonQuery row count as text: with examSessionId 5, documentId 12 and centralDocId 340
    /// matching one row, the result is "1", and it is "0" when nothing matched.
    /// </summary>
    public string SetUploadedDocumentState(int examSessionId, int documentId, int centralDocId)
    {
        // Serializes use of the single shared connection, so commands from other threads cannot
        // run on _conn while this one executes.
        lock (_threadLocker)
        {
            SQLiteCommand command = new();
            // Every path that returns overwrites this value, because any failure ends in a throw.
            string result = string.Empty;
            try
            {
                command.CommandText = DataScripts.setUploadedDocumentState;

                SQLiteParameter myExamSessionId = new(DocumentExamSessionIdColumn, System.Data.DbType.Int32);
                SQLiteParameter myCentralId = new(CentralIdColumn, System.Data.DbType.Int32);
                SQLiteParameter myDocId = new(DocumentIDColumn, System.Data.DbType.Int32);
                SQLiteParameter myDocUploaded = new(DocumentUploadedColumn, System.Data.DbType.Int32);

                myExamSessionId.Value = examSessionId;
                command.Parameters.Add(myExamSessionId);
                // The uploaded column always receives -1 here; the caller cannot choose the value.
                myDocUploaded.Value = -1;
                command.Parameters.Add(myDocUploaded);

                myCentralId.Value = centralDocId;
                command.Parameters.Add(myCentralId);

                myDocId.Value = documentId;
                command.Parameters.Add(myDocId);

                // The connection is opened lazily and left open for later calls; only the Closed
                // state triggers Open.
                if (_conn.State == System.Data.ConnectionState.Closed)
                {
                    _conn.Open();
                }

                command.Connection = this._conn;

                int myResult = command.ExecuteNonQuery();

                result = myResult.ToString();
            }
            catch (SQLiteException ex)
            {
                string strMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    strMessage += ex.InnerException.Message;
                }

                // The log text joins the outer and inner messages. Callers see only the
                // CCoreException code, not the SQLiteException.
                Logger.GetInstance().LogCriticalError("strMessage: " + strMessage, "SetUploadedDocumentState", "DataBaseQueries", (int)CoreErrorCodes.SVR_NON_SPECIFIC_ERROR);
                throw new CCoreException(EErrorCodes.DatabaseExceptionError);
            }
            finally
            {
                // Releases the command whether the update succeeded or threw.
                command.Dispose();
            }

            return result;
        }
    }

    /// <summary>
    /// Writes state into the uploaded column of the audio-chunk row with the given id and returns
    /// the affected-row count as a string, "0" when no row has that id. AddWithValue infers the
    /// parameter types from the int arguments instead of declaring them.
    /// </summary>
    public string SetUploadedAudioChunkState(int id, int state)
    {
        int result;
        string stringResult;

        lock (_threadLocker)
        {
            // The using block disposes the command on every exit, including the rethrow from the
            // catch.
            using (SQLiteCommand command = new())
            {
                string Result = string.Empty;
                try
                {
                    command.CommandText = DataScripts.setUploadedAudioChunkState;
                    if (_conn.State == System.Data.ConnectionState.Closed)
                    {
                        _conn.Open();
                    }

                    // The state value is stored as given, so the caller decides which number means
                    // uploaded.
                    command.Parameters.AddWithValue(UploadedParameterDBCol, state);
                    command.Parameters.AddWithValue(IdColumn, id);

                    command.Connection = this._conn;

                    result = command.ExecuteNonQuery();

                    stringResult = result.ToString();
                }
                catch (SQLiteException ex)
                {
                    string strMessage = ex.Message;
                    if (ex.InnerException != null)
                    {
                        strMessage += ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError("strMessage: " + strMessage, "SetUploadedAudioChunkState", "DataBaseQueries", (int)CoreErrorCodes.SVR_NON_SPECIFIC_ERROR);
                    throw new CCoreException(EErrorCodes.DatabaseExceptionError);
                }
            }
        }

        // stringResult is definitely assigned here, because the only path that skips the
        // assignment ends in a throw.
        return stringResult;
    }

    /// <summary>
    /// Finds the document-content id for a central document id, item id and exam instance.
    /// documentContentId is set to -1 before the query, so it still reads -1 if the reader yields
    /// no rows or the query throws.
    /// </summary>
    public void GetDocumentContentId(int centralDocId, string itemId, int examInstanceId, DateTime myDocUploadedDate, out int documentContentId)
    {
        lock (_threadLocker)
        {
            SQLiteCommand command = new();
            SQLiteDataReader dataReader = null;
            documentContentId = -1;

            try
            {
                command.CommandText = DataScripts.getDocumentContentId;

                SQLiteParameter myCentralId = new(CentralIdColumn, System.Data.DbType.Int32);
                SQLiteParameter myItemId = new(CentralDocItemIdColumn, System.Data.DbType.String);
                SQLiteParameter myExamId = new(CentralDocExamIdColumn, System.Data.DbType.Int32);

                myCentralId.Value = centralDocId;
                command.Parameters.Add(myCentralId);
                myItemId.Value = itemId;
                command.Parameters.Add(myItemId);
                myExamId.Value = examInstanceId;
                command.Parameters.Add(myExamId);

                if (_conn.State == System.Data.ConnectionState.Closed)
                {
                    _conn.Open();
                }

                command.Connection = this._conn;

                // With SequentialAccess, columns must be read in order; only column 0 is read, so
                // the script has to select the id as its first column.
                dataReader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);

                // When several rows match, each overwrites the previous value and the last row
                // read wins: rows returning 7 then 9 give 9.
                while (dataReader.Read())
                {
                    // The current culture only affects the conversion if column 0 comes back as
                    // text rather than a number.
                    documentContentId = Convert.ToInt32(dataReader[0], System.Globalization.CultureInfo.CurrentCulture);
                }

                dataReader.Close();
            }
            catch (SQLiteException ex)
            {
                string strMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    strMessage += ex.InnerException.Message;
                }

                Logger.GetInstance().LogCriticalError(strMessage, nameof(CheckDocumentContentUploadDate), nameof(DataBaseQueries), (int)CoreErrorCodes.SVR_THIS_SECTION_IS_UNAVAILABLE);
                throw new CCoreException(EErrorCodes.CatastrophicError);
            }
            finally
            {
                command.Dispose();
                // The reader is still null if ExecuteReader itself failed, so this guard skips it
                // then, while a reader opened before a failing Read or Convert is still closed and
                // disposed.
                if (dataReader is not null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Gets the central Id of a document
    /// </summary>
    public void GetDocumentCentralId(int docId, int examInstanceId, out int documentCentralId)
    {
        // Matches on the local document id and the exam-session column. documentCentralId stays -1
        // when no row matches, and the last row read wins when several rows match.
        lock (_threadLocker)
        {
            SQLiteCommand command = new();
            SQLiteDataReader dataReader = null;
            documentCentralId = -1;

            try
            {
                command.CommandText = DataScripts.getDocumentCentralId;

                SQLiteParameter myDocId = new(DocumentIDColumn, System.Data.DbType.Int32);
                SQLiteParameter myDocExamId = new(DocumentExamSessionIdColumn, System.Data.DbType.Int32);

                myDocId.Value = docId;
                command.Parameters.Add(myDocId);
                myDocExamId.Value = examInstanceId;
                command.Parameters.Add(myDocExamId);

                if (_conn.State == System.Data.ConnectionState.Closed)
                {
                    _conn.Open();
                }

                command.Connection = this._conn;

                // As in the other lookups, only the first selected column is read, as an integer.
                dataReader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);

                while (dataReader.Read())
                {
                    documentCentralId = Convert.ToInt32(dataReader[0], System.Globalization.CultureInfo.CurrentCulture);
                }

                dataReader.Close();
            }
            catch (SQLiteException ex)
            {
                string strMessage = ex.Message;
                if (ex.InnerException is not null)
                {
                    strMessage += ex.InnerException.Message;
                }

                Logger.GetInstance().LogCriticalError(strMessage, nameof(CheckDocumentContentUploadDate), nameof(DataBaseQueries), (int)CoreErrorCodes.SVR_NOT_AUTHORIZED);
                // This lookup rethrows with FallbackToDefaultBrowser instead of CatastrophicError,
                // so code catching its failures must test for that code.
                throw new CCoreException(EErrorCodes.FallbackToDefaultBrowser);
            }
            finally
            {
                command.Dispose();
                if (dataReader is not null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Performs the same content-id lookup as GetDocumentContentId, but also binds
    /// myDocUploadedDate as a Date-typed parameter named by the added-date column. Its result is -1
    /// when no row satisfies the script, including its date condition.
    /// </summary>
    public void CheckDocumentContentUploadDate(int centralDocId, string itemId, int examInstanceId, DateTime myDocUploadedDate, out int documentContentId)
    {
        lock (_threadLocker)
        {
            SQLiteCommand command = new();
            SQLiteDataReader dataReader = null;
            documentContentId = -1;

            try
            {
                command.CommandText = DataScripts.checkDocumentContentUploadDate;

                SQLiteParameter myCentralId = new(CentralIdColumn, System.Data.DbType.Int32);
                SQLiteParameter myItemId = new(CentralDocItemIdColumn, System.Data.DbType.String);
                // DbType.Date declares the parameter as a date value, unlike the integer and
                // string keys beside it.
                SQLiteParameter myUploaded = new(CentralDocExamAddedDateColumn, System.Data.DbType.Date);
                SQLiteParameter myExamId = new(CentralDocExamIdColumn, System.Data.DbType.Int32);

                myUploaded.Value = myDocUploadedDate;
                command.Parameters.Add(myUploaded);
                myCentralId.Value = centralDocId;
                command.Parameters.Add(myCentralId);
                myItemId.Value = itemId;
                command.Parameters.Add(myItemId);
                myExamId.Value = examInstanceId;
                command.Parameters.Add(myExamId);

                if (_conn.State == System.Data.ConnectionState.Closed)
                {
                    _conn.Open();
                }

                command.Connection = this._conn;

                dataReader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);

                while (dataReader.Read())
                {
                    // With several matching rows the last one read wins, the same as in the other
                    // lookups.
                    documentContentId = Convert.ToInt32(dataReader[0], System.Globalization.CultureInfo.CurrentCulture);
                }

                dataReader.Close();
            }
            catch (SQLiteException ex)
            {
                string strMessage = ex.Message;
                if (ex.InnerException is not null)
                {
                    strMessage += ex.InnerException.Message;
                }

                Logger.GetInstance().LogCriticalError(strMessage, nameof(CheckDocumentContentUploadDate), nameof(DataBaseQueries), (int)CoreErrorCodes.SVR_THIS_SECTION_IS_UNAVAILABLE);
                // A failure here surfaces to callers as CatastrophicError, the same code
                // GetDocumentContentId uses.
                throw new CCoreException(EErrorCodes.CatastrophicError);
            }
            finally
            {
                // The command and any opened reader are released here even when the lookup throws.
                command.Dispose();
                if (dataReader is not null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
        }
    }
}
