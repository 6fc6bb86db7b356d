/*
 * Adds two SQLite helpers to the shared query class. One fills a DataSet from caller-supplied SQL
 * that is bound to an assignment id and a style profile id. The other deletes the audio chunk rows
 * for an exam session. Both serialize on _threadLocker and reuse the shared _conn, opening it only
 * when it is closed.
 */
using SecureClientCore.Properties;
using SecureClientCore.Utility;
using System;
using System.Data;
using System.Data.SQLite;

namespace SecureClientCore.Data
{
	public partial class DataBaseQueries : DataBase, IData
	{
		public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private void GetDocumentListForItem(string assignmentId, int itemBankStyleId, string sql, out DataSet result)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    // The out parameter is set to null before anything can throw, so a non-null
                    // result only ever comes from a completed Fill.
                    result = null;

                    try
                    {
                        cmd.CommandText = sql;
                        // These named parameters only take effect where the sql text uses the
                        // matching placeholders.
                        cmd.Parameters.Add(new SQLiteParameter("@LOCAL_ASSIGNMENT_ID", DbType.String)
                        {
                            Value = assignmentId
                        });

                        cmd.Parameters.Add(new SQLiteParameter("@ITEM_BANK_STYLE_PROFILE_ID", DbType.Int32)
                        {
                            Value = itemBankStyleId
                        });
                       
                        if (_conn.State == ConnectionState.Closed)
                            _conn.Open();

                        cmd.Connection = _conn;
                        var adapter = new SQLiteDataAdapter(cmd);

                        result = new DataSet();
                        adapter.Fill(result);
                    }
                    catch (SQLiteException e)
                    {
                        // Only SQLiteException is translated: its message plus any inner message
                        // is logged as critical, and the caller gets a generic CCoreException
                        // instead. Other exceptions pass through unchanged.
                        string errorMessage = e.Message;
                        if (e.InnerException != null)
                            errorMessage += e.InnerException.Message;

                        Logging.Logger.GetInstance().LogCriticalError(errorMessage, GetType().Name, GetCurrentMethod(), Constants.INVALID_REQUEST_ERROR_CODE);
                        throw new CCoreException(EErrorCodes.GenericError);
                    }
                }
            }
        }

        private void RemoveAudioChunksByExamSessionId(int examSessionId)
        {
            lock (_threadLocker)
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    cmd.CommandText = DataScripts.removeAudioChunksByExamSessionId;
                    cmd.Parameters.AddWithValue("@EXAM_SESSION_ID", examSessionId);

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();

                    cmd.Connection = _conn;
                    // Nothing is caught here, so a failing delete reaches the caller as the raw
                    // SQLite exception.
                    cmd.ExecuteNonQuery();
                }
            }
        }
	}
}
