/*
 * Reads and writes exam records in a SQLite database, keyed by a key code, and looks up item
 * content by item id, version and suffix. Most methods build a parameterized command from a script
 * in Properties.DataScripts and pass it, with an error code, to a CallSqlCommand variant.
 * ValidatePin, GetProcessMonitorXml and SetPinForExam run their commands themselves on the shared
 * _conn under _threadLocker, opening the connection if it is not open. Those three log SQLite
 * failures and rethrow them as a CCoreException.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData
    {
        public int UpdateStructureXml(string keyCode, string structureXml)
        {
            var parameterKeyCode = new SQLiteParameter("@keyCode", DbType.String);
            parameterKeyCode.Value = keyCode;
            var parameterStructureXml = new SQLiteParameter("@structureXml", DbType.String);
            parameterStructureXml.Value = structureXml;

            var command = new SQLiteCommand();

            command.CommandText = Properties.DataScripts.updateStructureXml;
            command.Parameters.Add(parameterKeyCode);
            command.Parameters.Add(parameterStructureXml);

            return CallSqlCommand(command, EErrorCodes.sqlErrorUpdateStructureXml);

        }

        /// <summary>
        /// Runs the offline key-code validation script and returns its rows as a DataTable. The
        /// value is set after the parameter is added, which works because nothing executes until
        /// the helper runs the command.
        /// </summary>
        public DataTable ValidateKeyCode(string keyCode)
        {
            var parameterKeyCode = new SQLiteParameter("@keyCode", DbType.String);
            var command = new SQLiteCommand();
            command.CommandText = Properties.DataScripts.validateKeyCodeOFFLINE;
            command.Parameters.Add(parameterKeyCode);
            parameterKeyCode.Value = keyCode;
            return CallSqlCommandDataTable(command, EErrorCodes.sqlErrorValidatingKeyCodeExamPush);
        }

        /// <summary>
        /// Reads the first column of each row the PIN script returns. The result is true when the
        /// last value read is not -1.
        /// </summary>
        public bool ValidatePin(string keyCode, string pinNumber)
        {
            var parameterKeyCode = new SQLiteParameter("@keyCode", DbType.String);
            var parameterPin = new SQLiteParameter("@pinNumber", DbType.String);

            var command = new SQLiteCommand();
            command.CommandText = Properties.DataScripts.validatePinNumber;
            command.Parameters.Add(parameterKeyCode);
            command.Parameters.Add(parameterPin);
            parameterKeyCode.Value = keyCode;
            parameterPin.Value = pinNumber;

            // The lock serializes all use of the shared _conn. The connection is opened here only
            // if it is not already open, and it is left open afterwards.
            lock (_threadLocker)
            {
                using (command)
                {
                    try
                    {
                        if (_conn.State != ConnectionState.Open)
                            _conn.Open();

                        command.Connection = _conn;

                        //Execute
                        using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
                        {
                            // -1 stands for "no row seen". With no rows the method returns false.
                            // A single row holding "3" sets isValid to 3, so it returns true. If
                            // several rows come back, only the last one counts.
                            int isValid = -1;
                            while (reader.Read())
                                int.TryParse(reader[0].ToString(), out isValid);
                            reader.Close();

                            return isValid != -1;
                        }
                    }
                    catch (SQLiteException exception)
                    {
                        // Appends the inner exception's message to the outer one so the log holds
                        // both. The caller only ever sees a CCoreException with
                        // sqlValidatePinError.
                        var message = exception.Message;
                        if (exception.InnerException != null)
                        {
                            message += exception.InnerException.Message;
                        }
                        Logging.Logger.GetInstance().LogCriticalError(message, "DataBaseQueries.cs", "ValidatePin", 1080);
                        throw new CCoreException(EErrorCodes.sqlValidatePinError);
                    }
                    catch (Exception exception)
                    {
                        // Any other failure is logged and wrapped with the same error code, so
                        // callers cannot tell a SQLite error from another failure.
                        Logging.Logger.GetInstance().LogCriticalError(exception.Message, "DataBaseQueries.cs", "ValidatePin", 1082);
                        throw new CCoreException(EErrorCodes.sqlValidatePinError);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the integer that CallSqlCommandInt produces for the exam-state script.
        /// </summary>
        public int GetExamState(String keyCode)
        {
            var parameterKeyCode = new SQLiteParameter("@keyCode", DbType.String);
            parameterKeyCode.Value = keyCode;

            var command = new SQLiteCommand();

            command.CommandText = Properties.DataScripts.getExamState;
            command.Parameters.Add(parameterKeyCode);

            return CallSqlCommandInt(command, EErrorCodes.sqlErrorGettingExamState);
        }
        public String GetExamPin(string keycode)
        {
            var parameterKeycode = new SQLiteParameter("@keycode", DbType.String);
            parameterKeycode.Value = keycode;

            var command = new SQLiteCommand();
            command.CommandText = Properties.DataScripts.getExamPin;
            command.Parameters.Add(parameterKeycode);

            return CallSqlCommandSingleString(command, EErrorCodes.sqlErrorGettingExamPin);
        }
        public int GetExamDeliveryPlatform(String keycode)
        {
            var parameterKeycode = new SQLiteParameter("@keycode", DbType.String);
            parameterKeycode.Value = keycode;

            var command = new SQLiteCommand();

            command.CommandText = Properties.DataScripts.getExamDeliveryPlatform;
            command.Parameters.Add(parameterKeycode);

            return CallSqlCommandInt(command, EErrorCodes.sqlErrorGettingExamDeliveryPlatform);
        }

        /// <summary>
        /// Returns its result through an out parameter. Only SQLiteException is caught and wrapped;
        /// other exceptions propagate unchanged.
        /// </summary>
        public void GetProcessMonitorXml(string keyCode, out string processMonitorXml)
        {
            var parameterKeyCode = new SQLiteParameter("@keyCode", DbType.String);

            var command = new SQLiteCommand();
            command.CommandText = Properties.DataScripts.getProcessMonitorXml;
            command.Parameters.Add(parameterKeyCode);
            parameterKeyCode.Value = keyCode;

            lock (_threadLocker)
            {
                // The out value starts as empty, so a query that returns no rows yields
                // string.Empty. When several rows come back, the last row's first column wins.
                processMonitorXml = string.Empty;
                using (command)
                {
                    try
                    {
                        if (_conn.State != System.Data.ConnectionState.Open)
                            _conn.Open();

                        command.Connection = _conn;

                        SQLiteDataReader reader = null;
                        using (reader = command.ExecuteReader(CommandBehavior.SingleResult))
                        {
                            while (reader.Read())
                            {
                                processMonitorXml = reader[0].ToString();
                            }
                            reader.Close();
                            return;
                        }
                    }
                    catch (SQLiteException exception)
                    {
                        var message = exception.Message;
                        if (exception.InnerException != null)
                        {
                            message += exception.InnerException.Message;
                        }
                        Logging.Logger.GetInstance().LogCriticalError(message, "DataBaseQueries.cs", "GetProcessMonitorXml", 1085);
                        throw new CCoreException(EErrorCodes.sqlErrorGettingProcessMonitorXml);
                    }
                }
            }
        }
        public void SetPinForExam(string keycode, string pin)
        {
            var parameterKeycode = new SQLiteParameter("@keycode", DbType.String);
            var parameterPin = new SQLiteParameter("@pin", DbType.String);

            lock (_threadLocker)
            {
                // Here the command is built inside the lock and try block. Parameter setup and
                // connection opening therefore both fall under the SQLite error handling.
                var command = new SQLiteCommand();
                using (command)
                {
                    try
                    {
                        command.CommandText = Properties.DataScripts.setPIN;
                        command.Parameters.Add(parameterKeycode);
                        command.Parameters.Add(parameterPin);

                        if (_conn.State != System.Data.ConnectionState.Open)
                            _conn.Open();

                        command.Connection = _conn;

                        parameterKeycode.Value = keycode;
                        parameterPin.Value = pin;

                        command.ExecuteScalar();
                        return;
                    }
                    catch (SQLiteException exception)
                    {
                        var message = exception.Message;
                        if (exception.InnerException != null)
                        {
                            message += exception.InnerException.Message;
                        }
                        Logging.Logger.GetInstance().LogCriticalError(message, "DataBaseQueries.cs", "SetPinForExam", 386);
                        throw new CCoreException(EErrorCodes.sqlErrorUpdatingExamWithExamPin);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the item with its suffix first. Any result below zero triggers a second lookup
        /// with DBNull.Value as the suffix. For example, if suffix "b" returns -1, the method
        /// returns whatever the suffix-less lookup gives.
        /// </summary>
        public int GetItemContentId(string itemId, int itemVersion, string itemSuffix)
        {
            int result = GetItemContendIdPrivate(itemId, itemVersion, itemSuffix);
            if(result < 0)
            {
                result = GetItemContendIdPrivate(itemId, itemVersion, DBNull.Value);
            }

            return result;
        }

        /// <summary>
        /// Uses the same fallback, keyed on a null result instead of a negative one. If the DBNull
        /// lookup also returns null, reading result.Value throws InvalidOperationException.
        /// </summary>
        public bool GetItemContentAdvancedEncryption(string itemId, int itemVersion, string itemSuffix)
        {
            bool? result = GetItemContentAdvancedEncryptionPrivate(itemId, itemVersion, itemSuffix);
            if(result==null)
            {
                result = GetItemContentAdvancedEncryptionPrivate(itemId, itemVersion, DBNull.Value);
            }

            return result.Value;
        }
    }
}
