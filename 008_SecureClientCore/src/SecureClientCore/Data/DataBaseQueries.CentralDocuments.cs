/*
 * Reads and writes document and audio-chunk rows in a local SQLite database. Each method holds
 * _threadLocker for its whole body, builds a parameterized command from a script in
 * Properties.DataScripts, opens the shared _conn if it is closed, and runs the command. The
 * lookups read with CommandBehavior.CloseConnection, so after a lookup the shared connection is
 * closed and the next call reopens it. Lookups hand back an id through an out parameter that
 * starts at -1. Writes return the affected-row count. A SQLiteException is logged under a numeric
 * code and rethrown as a CCoreException carrying a method-specific error code.
 */
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using SecureClientCore.Controllers;
using SecureClientCore.Data.Enums;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Edits;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {

        /// <summary>
        /// Sets the state column of one audio chunk row and returns the number of rows the update
        /// touched, as a string. For example, it returns "1" when one row matched id and "0" when
        /// none did. The name sChunkId does not mean the value is a chunk id.
        /// </summary>
        public string SetUploadedAudioChunkState(int id, int state)
        {

            int iRet = 0;
            string sChunkId = string.Empty;

            // The lock covers the open check, the execution and the return, so two threads never
            // drive the shared _conn at the same time.
            lock (_threadLocker)
            using (var cmd = new SQLiteCommand())
            {
                try
                {
                    cmd.CommandText = Properties.DataScripts.setUploadedAudioChunkState;
                    cmd.Parameters.AddWithValue("@state", state);
                    cmd.Parameters.AddWithValue("@id", id);
                    // An earlier lookup may have closed the connection through
                    // CommandBehavior.CloseConnection, so it is reopened here before use.
                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    cmd.Connection = _conn;
                    iRet = cmd.ExecuteNonQuery();
                    sChunkId = iRet.ToString();
                }
                catch (SQLiteException e)
                {

                    // The inner exception's message is appended directly, with no separator, to
                    // give the log both causes.
                    string message = e.Message;
                    if (e.InnerException != null)
                    {
                        message = message + e.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError("DataBaseQueries::SetUploadedAudioChunkState() Exception" + message, "Secure Client Core", "FILE", 1108);
                    // Only the error code reaches the caller; the original SQLiteException is not
                    // attached. Exceptions other than SQLiteException pass through unchanged.
                    throw new CCoreException(EErrorCodes.InvalidArgumentOrMissingRequiredData);
                }

                return sChunkId;
            }

        }

        /// <summary>
        /// Looks up a document content id by central document id, item id and exam instance id.
        /// Only those three values are bound as parameters.
        /// </summary>
        public void GetDocumentContentId(int centralDocId, string itemId, int examInstanceId, DateTime myDocUploadedDate, 
		                                        out int documentContentId)
		{  

			lock (_threadLocker)
			using (SQLiteCommand cmd = new SQLiteCommand()) 
			{
                SQLiteDataReader reader = null;
                // The value -1 is set before anything can throw, so the caller can read -1 as "no
                // matching row".
                documentContentId = -1;

                try
                {
                    cmd.CommandText = Properties.DataScripts.getDocumentContentId;

                    SQLiteParameter centralDocIdParam = new SQLiteParameter("@CENTRAL_DOC_ID", DbType.Int32);
                    SQLiteParameter itemIdParam = new SQLiteParameter("@ITEM_ID", DbType.String);
                    SQLiteParameter examInstanceIdParam = new SQLiteParameter("@EXAM_INSTANCE_ID", DbType.Int32);

                    cmd.Parameters.Add(centralDocIdParam);
                    cmd.Parameters.Add(itemIdParam);
                    cmd.Parameters.Add(examInstanceIdParam);

                    centralDocIdParam.Value = centralDocId;
                    itemIdParam.Value = itemId;
                    examInstanceIdParam.Value = examInstanceId;

                    if (_conn.State == ConnectionState.Closed) _conn.Open();

                    cmd.Connection = _conn;
                    // With CloseConnection, closing this reader also closes _conn. That is why
                    // every method checks the connection state before it uses _conn.
                    using (reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {

                        // The loop overwrites the result on each row, so when several rows match,
                        // the last row read wins. When no rows match, the result stays -1.
                        while (reader.Read())
                        {
                            documentContentId = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                        }

                        reader.Close();

                    }

                }catch (SQLiteException ex)
				{

					string message = ex.Message;
					if (ex.InnerException != null)
					{
						message = message + ex.InnerException.Message;
					}

                    Logger.GetInstance().LogCriticalError(message, "Secure Client Core", "SqLite", 1109);
                    // This error code is the same one that CheckDocumentContentUploadDate throws,
                    // so callers cannot tell the two lookups apart by code.
                    throw new CCoreException(EErrorCodes.ErrorRetrievingDocumentInformation);
                }
				finally
				{
					// This block runs on success and after the rethrow alike. The reader is
					// non-null only if ExecuteReader returned.
					cmd.Dispose();
					if (reader != null)
					{
						reader.Close();
						reader.Dispose();
					}
				}

            }
        }

        /// <summary>
        /// Maps a local document id within an exam instance to its central document id. A missing
        /// row yields -1, and several rows yield the last one read.
        /// </summary>
        public void GetDocumentCentralId(int docId, int examInstanceId, out int documentCentralId)
        {

            lock (_threadLocker)
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                SQLiteDataReader reader = null;
                documentCentralId = -1;

                try
                {
                    cmd.CommandText = Properties.DataScripts.getDocumentCentralId;

                    SQLiteParameter docIdItem = new SQLiteParameter("@DOC_ID", DbType.Int32);
                    SQLiteParameter examInstanceIdParam = new SQLiteParameter("@EXAM_INSTANCE_ID", DbType.Int32);

                    cmd.Parameters.Add(docIdItem);
                    cmd.Parameters.Add(examInstanceIdParam);

                    docIdItem.Value = docId;
                    examInstanceIdParam.Value = examInstanceId;

                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    cmd.Connection = _conn;
                    using (reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            // The first column of each row is converted to an int. Later rows
                            // overwrite earlier ones.
                            documentCentralId = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                        }

                        reader.Close();

                    }

                }
                catch (SQLiteException ex)
                {

                    string message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message = message + ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(message, "Secure Client Core", "SqLite", 1111);
                    throw new CCoreException(EErrorCodes.ErrorRetrievingDocumentCentralId);
                }
                finally
                {
                    cmd.Dispose();
                    if (reader != null)
                    {
                        reader.Close();
                        reader.Dispose();
                    }
                }

            }
        }

        public void CheckDocumentContentUploadDate(int centralDocId, string itemId, int examInstanceId, DateTime myDocUploadedDate, 
												out int documentContentId)
		{  

			lock (_threadLocker)
			using (SQLiteCommand cmd = new SQLiteCommand()) 
			{
                SQLiteDataReader reader = null;
                documentContentId = -1;

                try
                {
                    cmd.CommandText = Properties.DataScripts.checkDocumentContentUploadDate;

                    SQLiteParameter centralDocIdParam = new SQLiteParameter("@CENTRAL_DOC_ID", DbType.Int32);
                    SQLiteParameter itemIdParam = new SQLiteParameter("@ITEM_ID", DbType.String);
                    SQLiteParameter examInstanceIdParam = new SQLiteParameter("@EXAM_INSTANCE_ID", DbType.Int32);
                    // The parameter name is @STARTED_ON, not an upload-date name, so the name in
                    // the checkDocumentContentUploadDate script must match this spelling.
                    SQLiteParameter uploadDateParam = new SQLiteParameter("@STARTED_ON", DbType.DateTime);

                    cmd.Parameters.Add(centralDocIdParam);
                    cmd.Parameters.Add(itemIdParam);
                    cmd.Parameters.Add(examInstanceIdParam);
                    cmd.Parameters.Add(uploadDateParam);

                    centralDocIdParam.Value = centralDocId;
                    itemIdParam.Value = itemId;
                    examInstanceIdParam.Value = examInstanceId;
                    uploadDateParam.Value = myDocUploadedDate;

                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    cmd.Connection = _conn;
                    using (reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        // A return of -1 means no row satisfied the script's conditions for these
                        // four values.
                        while (reader.Read())
                        {
                            documentContentId = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                        }

                        reader.Close();

                    }

                }
                catch (SQLiteException ex)
                {

                    string message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message = message + ex.InnerException.Message;
                    }

                    Logger.GetInstance().LogCriticalError(message, "Secure Client Core", "SqLite", 1113);
					throw new CCoreException(EErrorCodes.ErrorRetrievingDocumentInformation);
				}
				finally
				{
					cmd.Dispose();
					if (reader != null)
					{
						reader.Close();
						reader.Dispose();
					}
				}

			}
		}

		/// <summary>
		/// Inserts a document row with its binary content and returns the number of rows inserted.
		/// When documentType is omitted, 0 is stored.
		/// </summary>
		public int StoreDocument(int centralDocId, string itemId, string userFileName, DateTime uploadDate, 
			                     int examInstanceId, byte[] documentContent, int documentType = 0)
		{
         
            int iRet = 0;

            lock (_threadLocker)
            using (var cmd = new SQLiteCommand())
			{

				try
				{

					cmd.CommandText = Properties.DataScripts.storeDocument;

					SQLiteParameter centralDocIdParam = new SQLiteParameter("@CENTRAL_DOC_ID", DbType.Int32);
					SQLiteParameter itemIdParam = new SQLiteParameter("@ITEM_ID", DbType.String);
					SQLiteParameter userFileNameParam = new SQLiteParameter("@USER_FILE_NAME", DbType.String);
					SQLiteParameter myDocContentParam = new SQLiteParameter("@MY_DOC_CONTENT", DbType.Binary);
					SQLiteParameter uploadDateParam = new SQLiteParameter("@UPLOADED_ON", DbType.DateTime);
					SQLiteParameter isDocUploadedParam = new SQLiteParameter("@IS_UPLOADED", DbType.Int32);
					SQLiteParameter examInstanceIdParam = new SQLiteParameter("@EXAM_INSTANCE_ID", DbType.Int32);
                    SQLiteParameter documentTypeParam = new SQLiteParameter("@DOC_TYPE", DbType.Int32);

                    cmd.Parameters.Add(centralDocIdParam);
					cmd.Parameters.Add(itemIdParam);
					cmd.Parameters.Add(userFileNameParam);
					cmd.Parameters.Add(myDocContentParam);
					cmd.Parameters.Add(uploadDateParam);
					cmd.Parameters.Add(isDocUploadedParam);
					cmd.Parameters.Add(examInstanceIdParam);
                    cmd.Parameters.Add(documentTypeParam);

                    centralDocIdParam.Value = centralDocId;
					itemIdParam.Value = itemId;
					userFileNameParam.Value = userFileName;

					// A null content array is stored as SQL NULL through DBNull.Value rather than
					// as an empty blob. The inner assignment sets the same value the outer one
					// does.
					myDocContentParam.Value = (null != documentContent) ?
						myDocContentParam.Value = documentContent : System.DBNull.Value;

					uploadDateParam.Value = uploadDate;
					// Every row stored here starts with IS_UPLOADED set to -1, whatever the other
					// arguments are.
					isDocUploadedParam.Value = -1;
					examInstanceIdParam.Value = examInstanceId;
                    documentTypeParam.Value = documentType;


                    if (_conn.State == ConnectionState.Closed) _conn.Open();

					cmd.Connection = _conn;
				    // Nothing is read back from the insert; only the affected-row count comes
				    // back.
				    iRet = cmd.ExecuteNonQuery();

				}catch (SQLiteException ex)
				{

					string message = ex.Message;
					if (ex.InnerException != null)
					{
						message = message + ex.InnerException.Message;
					}

                    Logger.GetInstance().LogCriticalError("DataBaseQueries::StoreDocument() Exception" + message, "Secure Client Core", "FILE", 1114);
					// On failure the caller gets ErrorInsertingDocument, and the row count is not
					// returned.
					throw new CCoreException(EErrorCodes.ErrorInsertingDocument);
				}
				finally
				{
					cmd.Dispose();
				}

                // The return comes after the finally block, so it only runs when no exception was
                // thrown.
                return iRet;
			}

		}

    }
}
