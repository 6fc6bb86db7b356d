/*
 * Runs parameterized SQLite queries keyed by a key code, against scripts held in
 * Properties.DataScripts: it stores and reads process monitor XML, stores structure XML, checks a
 * key code and a PIN, and reads exam state, PIN and delivery platform. UpdateProcessMonitorXml,
 * ValidatePin and GetProcessMonitorXml build and run their own command on the shared _conn while
 * holding _threadLocker. They log any SQLiteException and rethrow it as a CCoreException carrying
 * an error code. The other methods only build a command and its parameters, then pass it with an
 * error code to a CallSqlCommand helper, which runs it and supplies the result.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Threading;

namespace SecureClientCore.Data
{
    /// <seealso cref="DataBase" />
    /// <seealso cref="IData" />
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Updates the process monitor XML.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        /// <param name="processMonitorXml">The process monitor XML.</param>
        public void UpdateProcessMonitorXml(string keyCode, string processMonitorXml)
        {
            // Stays false unless Monitor.Enter actually acquires the lock, so the outer finally
            // never calls Exit on a lock this thread does not hold.
            var lockTaken = false;

            try
            {
                // Serializes use of the shared _conn with the other locked methods here, so two
                // threads cannot open or use it at once.
                Monitor.Enter(_threadLocker, ref lockTaken);

                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        cmd.CommandText = Properties.DataScripts.updateProcessMonitorXml;

                        // These names must match the placeholders in updateProcessMonitorXml;
                        // values are set after the parameters are added, which works because the
                        // command keeps the same parameter objects.
                        var paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);
                        var paramProcessMonitorXml = new SQLiteParameter("@process_monitor_xml", DbType.String);

                        cmd.Parameters.Add(paramKeyCode);
                        cmd.Parameters.Add(paramProcessMonitorXml);

                        paramKeyCode.Value = keyCode;
                        paramProcessMonitorXml.Value = processMonitorXml;

                        // The reader methods below use CommandBehavior.CloseConnection, which
                        // closes _conn when their reader closes, so any method using _conn must
                        // reopen it first.
                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;

                        // The scalar result is discarded. Unlike the reader paths, this call
                        // leaves _conn open afterwards.
                        cmd.ExecuteScalar();
                    }
                    catch (SQLiteException sqlEx)
                    {
                        // The inner exception's message, when present, is appended directly after
                        // the outer one with no separator.
                        var sqlErrorMessage = sqlEx.Message + ((sqlEx.InnerException != null) ? sqlEx.InnerException.Message : "");
                        Logging.Logger.GetInstance().LogCriticalError(sqlErrorMessage, "SQLiteException", "DataBaseQueries.UpdateProcessMonitorXml()", 255);

                        // Only SQLiteException is caught and logged here; any other exception
                        // passes through unlogged, though the lock is still released.
                        throw new CCoreException(EErrorCodes.SQLITE_ERROR_CORE_DB);
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_threadLocker);
            }
        }

        /// <summary>
        /// Takes no lock and opens no connection itself; it returns whatever int CallSqlCommand
        /// produces for this command and error code.
        /// </summary>
        public int UpdateStructureXml(string keyCode, string structureXml)
        {
            var paramKeyCode = default(SQLiteParameter);
            var paramStructureXml = new SQLiteParameter();

            var cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.updateStructureXml;

            paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);
            paramStructureXml = new SQLiteParameter("@structure_xml", DbType.String);

            cmd.Parameters.Add(paramKeyCode);
            cmd.Parameters.Add(paramStructureXml);

            paramKeyCode.Value = keyCode;
            paramStructureXml.Value = structureXml;

            // SQLITE_ERROR_CORE_DB is the code passed on for CallSqlCommand to use when the update
            // fails.
            return CallSqlCommand(cmd, EErrorCodes.SQLITE_ERROR_CORE_DB);
        }

        /// <summary>
        /// Returns the rows CallSqlCommandDataTable reads for the validateKeyCodeOFFLINE script;
        /// the caller decides what an empty table means.
        /// </summary>
        public DataTable ValidateKeyCode(string keyCode)
        {
            var paramKeyCode = default(SQLiteParameter);

            var cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.validateKeyCodeOFFLINE;
            paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);

            cmd.Parameters.Add(paramKeyCode);

            paramKeyCode.Value = keyCode;

            return CallSqlCommandDataTable(cmd, EErrorCodes.QUERY_ERROR);
        }

        /// <summary>
        /// Validates the pin.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        /// <param name="pinNumber">The pin number.</param>
        public bool ValidatePin(string keyCode, string pinNumber)
        {
            var paramKeyCode = default(SQLiteParameter);
            var paramPinNumber = default(SQLiteParameter);

            // Holds the parsed first column of the last row read, or -1 when no row comes back.
            var x = default(int);

            var lockTaken = false;

            try
            {
                Monitor.Enter(_threadLocker, ref lockTaken);

                using (var cmd = new SQLiteCommand())
                {
                    var dr = default(SQLiteDataReader);

                    try
                    {
                        cmd.CommandText = Properties.DataScripts.validatePinNumber;

                        paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);
                        paramPinNumber = new SQLiteParameter("@PIN_Number", DbType.String);

                        cmd.Parameters.Add(paramKeyCode);
                        cmd.Parameters.Add(paramPinNumber);

                        paramKeyCode.Value = keyCode;
                        paramPinNumber.Value = pinNumber;

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;

                        // Sets the sentinel inside the lock just before reading, so the return
                        // test at the end can tell "no rows" apart from any parsed value.
                        x = -1;

                        // Closing this reader also closes _conn, so the next locked call reopens
                        // it.
                        dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                        while (dr.Read())
                        {
                            // Each row overwrites x, so with several rows the last one wins. If
                            // the value does not parse, TryParse sets x to 0 rather than leaving
                            // -1.
                            int.TryParse(dr[0].ToString(), out x);
                        }

                        dr.Close();
                    }
                    catch (SQLiteException sqlEx)
                    {
                        var sqlErrorMessage = sqlEx.Message + ((sqlEx.InnerException != null) ? sqlEx.InnerException.Message : "");

                        Logging.Logger.GetInstance().LogCriticalError(sqlErrorMessage, "SQLiteException", "DataBaseQueries.ValidatePin()", 281);

                        throw new CCoreException(EErrorCodes.QUERY_ERROR);
                    }
                    catch (Exception ex)
                    {
                        // Non-SQLite failures, such as an error from Open, are logged with only
                        // ex.Message and mapped to the same QUERY_ERROR code.
                        Logging.Logger.GetInstance().LogCriticalError(ex.Message, "SQLiteException", "DataBaseQueries.ValidatePin()", 284);

                        throw new CCoreException(EErrorCodes.QUERY_ERROR);
                    }
                    finally
                    {
                        // Runs on both success and failure, so the reader and, through
                        // CloseConnection, _conn are closed even when an exception is being
                        // rethrown.
                        if (dr != null)
                        {
                            dr.Close();
                            dr.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_threadLocker);
            }

            // True whenever any row came back whose value is not exactly -1. For example, a row
            // holding "7" gives true, "abc" parses to 0 and gives true, and no rows leaves -1 and
            // gives false.
            return x == -1 ? false : true;
        }

        /// <summary>
        /// Gets the state of the exam.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        public int GetExamState(string keyCode)
        {
            var paramKeyCode = default(SQLiteParameter);

            var cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.getExamState;

            paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);

            cmd.Parameters.Add(paramKeyCode);

            paramKeyCode.Value = keyCode;

            // Returns the int that CallSqlCommandInt produces for getExamState, passing
            // ORACLE_ERROR_CORE_DB as the error code.
            return CallSqlCommandInt(cmd, EErrorCodes.ORACLE_ERROR_CORE_DB);
        }

        /// <summary>
        /// Gets the exam pin.
        /// </summary>
        /// <param name="keycode">The keycode.</param>
        public string GetExamPin(string keycode)
        {
            var paramKeyCode = default(SQLiteParameter);

            var cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.getExamPin;

            paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);

            cmd.Parameters.Add(paramKeyCode);

            paramKeyCode.Value = keycode;

            // Returns the single string that CallSqlCommandSingleString produces for getExamPin,
            // with GENERAL_CORE_DB_ERROR as the error code.
            return CallSqlCommandSingleString(cmd, EErrorCodes.GENERAL_CORE_DB_ERROR);
        }

        /// <summary>
        /// Gets the exam delivery platform.
        /// </summary>
        /// <param name="keycode">The keycode.</param>
        public int GetExamDeliveryPlatform(string keycode)
        {
            var paramKeycode = default(SQLiteParameter);

            var cmd = new SQLiteCommand();

            cmd.CommandText = Properties.DataScripts.getExamDeliveryPlatform;

            // This placeholder is spelled "@Keycode", unlike the "@KeyCode" used by the other
            // queries here, so it has to match how getExamDeliveryPlatform spells it.
            paramKeycode = new SQLiteParameter("@Keycode", DbType.String);

            cmd.Parameters.Add(paramKeycode);

            paramKeycode.Value = keycode;

            // DB_READ_ERROR is the code passed on for a failed read of the delivery platform.
            return CallSqlCommandInt(cmd, EErrorCodes.DB_READ_ERROR);
        }

        /// <summary>
        /// Gets the process monitor XML.
        /// </summary>
        /// <param name="keyCode">The key code.</param>
        /// <param name="processMonitorXml">The process monitor XML.</param>
        public void GetProcessMonitorXml(string keyCode, out string processMonitorXml)
        {
            var lockTaken = false;

            try
            {
                Monitor.Enter(_threadLocker, ref lockTaken);

                // Assigned before any query runs, so the caller gets an empty string when no row
                // matches.
                processMonitorXml = string.Empty;

                using (var cmd = new SQLiteCommand())
                {
                    var dr = default(SQLiteDataReader);

                    try
                    {
                        cmd.CommandText = Properties.DataScripts.getProcessMonitorXml;

                        var paramKeyCode = new SQLiteParameter("@KeyCode", DbType.String);

                        cmd.Parameters.Add(paramKeyCode);

                        paramKeyCode.Value = keyCode;

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        cmd.Connection = _conn;

                        dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                        while (dr.Read())
                        {
                            // Each row overwrites the out value, so with several rows only the
                            // first column of the last row is kept.
                            processMonitorXml = dr[0].ToString();
                        }

                        dr.Close();
                    }
                    catch (SQLiteException sqlEx)
                    {
                        var sqlErrorMessage = sqlEx.Message + ((sqlEx.InnerException != null) ? sqlEx.InnerException.Message : "");

                        Logging.Logger.GetInstance().LogCriticalError(sqlErrorMessage, "SQLiteException", "DataBaseQueries.GetProcessMonitorXml()", 204);

                        // Only SQLiteException is mapped here; other exceptions pass through
                        // unlogged, with the reader and lock still released by the finally blocks.
                        throw new CCoreException(EErrorCodes.GENERAL_CORE_DB_ERROR);
                    }
                    finally
                    {
                        if (dr != null)
                        {
                            dr.Close();
                            dr.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_threadLocker);
            }
        }

    }
}
