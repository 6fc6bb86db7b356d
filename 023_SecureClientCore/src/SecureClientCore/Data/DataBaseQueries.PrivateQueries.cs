/*
 * Runs the private SQLite queries of DataBaseQueries against the shared connection _conn, taking
 * SQL text from DataScripts and parameter names from Constants. Most methods take _threadLocker so
 * that only one thread uses _conn at a time, reopen _conn if it is Closed, bind parameters, then
 * execute. A SQLiteException is flattened into its message plus any inner message, logged as a
 * critical error, and rethrown as a CCoreException that carries only an error code. ExamStructure
 * instead builds its command and passes it to CallSqlCommandDataTable.
 */
using SecureClientCore.Marking;
using SecureClientCore.Properties;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation;
using SecureClientCore.Exceptions;
using SecureClientCore.Logging;
using Surpass.BusinessLogic.QuestionPicker.Branching.Utility;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
		/// <summary>
		/// Returns null when the query yields no row; if several rows come back, the IsEncrypted
		/// value of the last one wins. Only SQLiteException is translated, so any other exception
		/// reaches the caller unchanged.
		/// </summary>
		private bool? ItemContentEncrypted(string examId, int itemId, object taskFlags)
		{
			// The same lock guards _conn in the other methods here, so a reopen check and the
			// query that follows cannot interleave with another thread's use of the connection.
			lock (_threadLocker)
			{
				SQLiteCommand cmd = new SQLiteCommand();
				bool? result = null;
				try
				{
					cmd.CommandText = DataScripts.getItemContentAdvancedEncryption;
					// Only the Closed state triggers a reopen; in any other state the connection
					// is used as it is.
					if (_conn.State == ConnectionState.Closed) { _conn.Open(); } // reopen the connection in case it was closed due to UI Timed Exit exception, this will prevent consequqnt exceptions related to connection being null or closed
					var examIdParam = new SQLiteParameter(Constants.ParamExamId, DbType.String);
					var itemIdParam = new SQLiteParameter(Constants.ParamItemId, DbType.Int32);
					var taskFlagParam = new SQLiteParameter(Constants.ParamTaskFlag, DbType.Object);
					examIdParam.Value = examId;
					itemIdParam.Value = itemId;
					taskFlagParam.Value = taskFlags;
					cmd.Parameters.Add(examIdParam);
					cmd.Parameters.Add(itemIdParam);
					cmd.Parameters.Add(taskFlagParam);

					cmd.Connection = _conn;
					// SequentialAccess makes columns readable only in order, which is enough here
					// because a single column is read per row.
					using (SQLiteDataReader reader = cmd.ExecuteReader((CommandBehavior.SequentialAccess)))
					{
						while (reader.Read())
						{
							result = (bool)reader["IsEncrypted"];
						}

						reader.Close();
					}
				}
				catch (SQLiteException ex)
				{
					var exceptionString = ex.Message;

					// The inner message is appended with no separator, so the two texts run
					// together in the log.
					if (ex.InnerException != null) { exceptionString += ex.InnerException.Message; }

					Logger.GetInstance().LogCriticalError(
					   exceptionString,
					   ClassName,
					   Constants.ErrorDataQueryItemContentEncrypted,
					   (int)EErrorCodes.LocalErrorCacheItemContentEncryption
				   );

					// The SQLite exception is not attached, so callers see only the error code and
					// the details survive only in the log.
					throw new CCoreException(EErrorCodes.LocalErrorCacheItemContentEncryption);
				}
				finally
				{
					// Disposing in finally frees the command on both the success path and the
					// throwing path.
					cmd.Dispose();
				}
				return result;
			}
		}

		/// <summary>
		/// Builds the command without a connection and hands it to CallSqlCommandDataTable together
		/// with EErrorCodes.LocalTested; this method takes no lock itself.
		/// </summary>
		private DataTable ExamStructure(string surpassId)
		{
			SQLiteParameter examIdParam;
			SQLiteCommand cmd = new SQLiteCommand(); ;

			cmd.CommandText = DataScripts.getExamStructure;
			examIdParam = new SQLiteParameter(Constants.ParamExamId, DbType.String);
			examIdParam.Value = surpassId;
			cmd.Parameters.Add(examIdParam);
			return CallSqlCommandDataTable(cmd, EErrorCodes.LocalTested);
		}
		
		/// <summary>
		/// Returns the number of rows the update changed, so a result of 0 means no row matched.
		/// </summary>
		private int UpdateBatteryTestSessionCurrentKeycode(string keycode)
		{
			lock (_threadLocker)
			{
				// The command is bound to _conn when it is created, before the Closed check, and
				// the using block disposes it even when the catch rethrows.
				using (var cmd = new SQLiteCommand(DataScripts.updateBatteryTestSessionCurrentKeycode, _conn))
				{
					cmd.Parameters.AddWithValue(Constants.ParamKeycode, keycode);

					try
					{
						if (_conn.State == ConnectionState.Closed) { _conn.Open(); }
						return cmd.ExecuteNonQuery();
					}
					catch (SQLiteException ex)
					{
						var exceptionString = ex.Message;

						if (ex.InnerException != null) { exceptionString += ex.InnerException.Message; }

						Logger.GetInstance().LogCriticalError(
						   exceptionString,
						   ClassName,
						   Constants.UpdateTestSessionCurrentKeycode,
						   (int)EErrorCodes.LocalErrors
					   );

						throw new CCoreException(EErrorCodes.LocalErrors);
					}
				}
			}
		}

		/// <summary>
		/// Same shape as UpdateBatteryTestSessionCurrentKeycode but runs the insert script and logs
		/// under its own constant; the return value is the number of rows inserted.
		/// </summary>
		private int InsertBatteryTestSessionCurrentKeycode(string keycode)
		{
			lock (_threadLocker)
			{
				using (var cmd = new SQLiteCommand(DataScripts.insertBatteryTestSessionCurrentKeycode, _conn))
				{
					cmd.Parameters.AddWithValue(Constants.ParamKeycode, keycode);

					try
					{
						if (_conn.State == ConnectionState.Closed) { _conn.Open(); }
						return cmd.ExecuteNonQuery();
					}
					catch (SQLiteException ex)
					{
						var exceptionString = ex.Message;

						if (ex.InnerException != null) { exceptionString += ex.InnerException.Message; }

						Logger.GetInstance().LogCriticalError(
						   exceptionString,
						   ClassName,
						   Constants.InsertBatteryTestSessionCurrentKeycode,
						   (int)EErrorCodes.LocalErrors
					   );

						throw new CCoreException(EErrorCodes.LocalErrors);
					}
				}
			}
		}

		/// <summary>
		/// The SQL text comes from the caller, and the query must use the exam id and exam session
		/// id parameters bound here. Fill adds one table to ds for each result set the query
		/// returns.
		/// </summary>
		private void ExamSummaryQuery(
            string surpassId,
            int examSessionId,
            string sqlQuery,
            out DataSet ds
        )
        {
            lock (_threadLocker)
            {
                SQLiteCommand cmd = new SQLiteCommand();
                SQLiteParameter dsIdParam, examSessionIdParam;
                // Assigning ds before the try gives the out parameter a value on every path,
                // including the one that throws.
                ds = null;
                try
                {
                    cmd.CommandText = sqlQuery;
                    dsIdParam = new SQLiteParameter(Constants.ParamExamId, DbType.String);
                    examSessionIdParam = new SQLiteParameter(Constants.ParamExamSessionId, DbType.Int32);
                    dsIdParam.Value = surpassId;
                    examSessionIdParam.Value = examSessionId;
                    cmd.Parameters.Add(dsIdParam);
                    cmd.Parameters.Add(examSessionIdParam);
                    if (_conn.State == ConnectionState.Closed) { _conn.Open(); } // reopen the connection in case it was closed due to UI Timed Exit exception, this will prevent consequqnt exceptions related to connection being null or closed
                    cmd.Connection = _conn;
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    return;
                }
                catch (SQLiteException ex)
                {
                    var exceptionString = ex.Message;

                    if (ex.InnerException != null) { exceptionString += ex.InnerException.Message; }

                    Logger.GetInstance().LogCriticalError(
                       exceptionString,
                       ClassName,
                       Constants.ErrorDataExamSummaryQuery,
                       (int)EErrorCodes.LocalErrorCannotLoadTests
                   );

                    throw new CCoreException(EErrorCodes.LocalErrorCannotLoadTests);
                }
                finally
                {
                    cmd.Dispose();
                }
            }
        }
        /// <summary>
        /// Deletes the audio chunks of one exam session; the affected-row count is discarded, so a
        /// session with no chunks is not an error.
        /// </summary>
        private void RemoveAudioChunks(int examSessionId)
        {
            lock (_threadLocker)
            {
                try
                {
					// The using sits inside the try, so the command is already disposed when the
					// catch logs and rethrows.
					using (var cmd = new SQLiteCommand())
					{
						cmd.CommandText = DataScripts.removeAudioChunksByExamSessionId;
						cmd.Parameters.AddWithValue(Constants.ParamExamSessionId, examSessionId);
						if (_conn.State == ConnectionState.Closed) { _conn.Open(); }
						cmd.Connection = _conn;
						cmd.ExecuteNonQuery();
					}
                   
                }
                catch (SQLiteException ex)
                {
                    var exceptionString = ex.Message;

                    if (ex.InnerException != null) { exceptionString += ex.InnerException.Message; }

                    Logger.GetInstance().LogCriticalError(
                       exceptionString,
                       ClassName,
                       Constants.ErrorRemoveAudioChunks,
                       (int)EErrorCodes.LocalErrors
                   );

                    throw new CCoreException(EErrorCodes.LocalErrors);
                }
            }
        }
        /// <summary>
        /// A factory class that returns different different instances of constants. 
        /// These constants can either be local constants or  database column names. The 
        /// appropriate constants are returned depending on whether the application is running 
        /// in Development vs Production
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
    }
}
