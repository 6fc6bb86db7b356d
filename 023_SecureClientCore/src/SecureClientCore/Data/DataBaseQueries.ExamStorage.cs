/*
 * Stores exam data in the client's SQLite database: configuration entries, exam and structure XML,
 * the exam PIN, the content-downloaded flag and item content. Most methods build a parameterized
 * SQLiteCommand from a script held in Properties.DataScripts and pass it, with an error code, to
 * CallSqlCommand or CallSqlCommandDataTable. UpdateExamXml and UpdatePinIfNotSet instead run their
 * command themselves. They hold _threadLocker, open the shared _conn if it is closed, and turn
 * SQLite errors into logged CCoreExceptions.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security;
using SecureClientCore.Enums;
using Surpass.Common.Encryption;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Returns whatever CallSqlCommand reports for the insertConfiguration script; failures are
        /// reported under UnexpectedErrorOccuredInDataBaseQueries.
        /// </summary>
        public int InsertConfigurationEntry(string name,
            string description,
            string value,
            ConfigurationValueDataType type)
        {
            using (var cmd = new SQLiteCommand(Properties.DataScripts.insertConfiguration))
            {
                // The parameter names must match the placeholders in the script text. The enum is
                // bound as its integer value, so code reading the row back must cast the stored
                // number to ConfigurationValueDataType.
                cmd.Parameters.AddRange(new[]
                {
                    new SQLiteParameter("@name", System.Data.DbType.String) { Value = name },
                    new SQLiteParameter("@description", System.Data.DbType.String) { Value = description },
                    new SQLiteParameter("@value", System.Data.DbType.String) { Value = value },
                    new SQLiteParameter("@type", System.Data.DbType.Int32) { Value = (int)type }
                });

                return CallSqlCommand(cmd, EErrorCodes.UnexpectedErrorOccuredInDataBaseQueries);
            }
        }

        /// <summary>
        /// Replaces the exam XML for one keycode on the shared connection, outside CallSqlCommand,
        /// and reports no result.
        /// </summary>
        public void UpdateExamXml(string keyCode, string examXml)
        {
            // Holding _threadLocker keeps this command from using _conn at the same time as other
            // code that locks on the same object.
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        cmd.CommandText = Properties.DataScripts.updateExamXml;

                        var param = new SQLiteParameter("@keycode", System.Data.DbType.String);
                        param.Value = keyCode;
                        cmd.Parameters.Add(param);

                        param = new SQLiteParameter("@examxml", System.Data.DbType.String);
                        param.Value = examXml;
                        cmd.Parameters.Add(param);

                        // Only a Closed connection is opened here. Nothing in this method closes
                        // it again, so it stays open for later commands.
                        if (_conn.State == System.Data.ConnectionState.Closed)
                            _conn.Open();

                        cmd.Connection = _conn;

                        // ExecuteScalar only runs the update here; its return value is discarded.
                        cmd.ExecuteScalar();
                        return;
                    }
                    catch (SQLiteException s3Exception)
                    {
                        // The inner exception's message is appended with no separator between the
                        // two texts.
                        string strErrorMessage = s3Exception.Message;
                        if (s3Exception.InnerException != null)
                        {
                            strErrorMessage += s3Exception.InnerException.Message;
                        }

                        Logging.Logger.GetInstance().LogCriticalError(strErrorMessage,
                            @"UpdateExamXml",
                            @"DataBaseQueries",
                            1130);

                        // Only the error code reaches the caller, not the SQLite exception. This
                        // method catches only SQLiteException, so any other exception passes
                        // through unlogged.
                        throw new CCoreException(EErrorCodes.UpdateExamContentError);
                    }
                }
            }
        }

        /// <summary>
        /// The flag is bound as a Boolean. Errors are handled by CallSqlCommand under
        /// SetExamContentDownloadFlagError, and its return value is ignored.
        /// </summary>
        public void SetExamContentDownloadFlag(string keyCode, bool value)
        {
            using (var cmd = new SQLiteCommand())
            {
                cmd.CommandText = Properties.DataScripts.insertcontentDownloadedFlag;

                var param = new SQLiteParameter("@KEYCODE", System.Data.DbType.String);
                param.Value = keyCode;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@FLAG", System.Data.DbType.Boolean);
                param.Value = value;
                cmd.Parameters.Add(param);

                CallSqlCommand(cmd, EErrorCodes.SetExamContentDownloadFlagError);
            }
        }

        /// <summary>
        /// Runs the checkExamNotInSystem script and hands back the raw DataTable. The caller
        /// decides from its rows whether the keycode is already present.
        /// </summary>
        public System.Data.DataTable CheckExamExists(string keyCode)
        {
            using (var cmd = new SQLiteCommand())
            {
                cmd.CommandText = Properties.DataScripts.checkExamNotInSystem;

                var param = new SQLiteParameter("@KEYCODE", System.Data.DbType.String);
                param.Value = keyCode;
                cmd.Parameters.Add(param);

                // On failure, CallSqlCommandDataTable is given
                // UnableToCheckIfExamInClientAlreadyExist as the error to report.
                var dt = CallSqlCommandDataTable(cmd, EErrorCodes.UnableToCheckIfExamInClientAlreadyExist);
                return dt;
            }
        }

        /// <summary>
        /// Inserts a new exam row from its keycode, the three XML documents and the cache mode, and
        /// returns the result of CallSqlCommand.
        /// </summary>
        public int InsertExam(string keyCode, string studentXml, int cacheMode, string examXml, string centreXml)
        {
            using (var cmd = new SQLiteCommand())
            {
                var param = new SQLiteParameter("@KEYCODE", System.Data.DbType.String);
                param.Value = keyCode;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@STUDENTXML", System.Data.DbType.String);
                param.Value = studentXml;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@CACHEMODE", System.Data.DbType.Int32);
                param.Value = cacheMode;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@EXAMXML", System.Data.DbType.String);
                param.Value = examXml;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@CENTREXML", System.Data.DbType.String);
                param.Value = centreXml;
                cmd.Parameters.Add(param);

                // Setting CommandText after adding the parameters is fine. Parameters are matched
                // to placeholders by name when the command runs, not when they are added.
                cmd.CommandText = Properties.DataScripts.insertExam;

                return CallSqlCommand(cmd, EErrorCodes.InsertExamError);
            }
        }

        /// <summary>
        /// Writes the structure XML, PIN, exam state and end date for a keycode. Failures are
        /// reported as UpsertStructureXmlError.
        /// </summary>
        public int InsertStructureXml(string keyCode, string structureXml, string pinNumber, int examState, DateTime examEndDate)
        {
            using (var cmd = new SQLiteCommand())
            {
                var param = new SQLiteParameter("@KEYCODE", System.Data.DbType.String);
                param.Value = keyCode;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@STRUCTUREXML", System.Data.DbType.String);
                param.Value = structureXml;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@PINNUMBER", System.Data.DbType.String);
                param.Value = pinNumber;
                cmd.Parameters.Add(param);

                // Every row written here starts with ISDOWNLOADED set to false, whatever the
                // caller knows about the content.
                param = new SQLiteParameter("@ISDOWNLOADED", System.Data.DbType.Boolean);
                param.Value = false;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@EXAMSTATE", System.Data.DbType.Int32);
                param.Value = examState;
                cmd.Parameters.Add(param);

                // The DateTime is bound unchanged, and its Kind is not normalised here. Whether
                // the stored value is local or UTC time therefore depends on the caller.
                param = new SQLiteParameter("@ExamEndDate", System.Data.DbType.DateTime);
                param.Value = examEndDate;
                cmd.Parameters.Add(param);


                cmd.CommandText = Properties.DataScripts.insertStructureXml;

                return CallSqlCommand(cmd, EErrorCodes.UpsertStructureXmlError);
            }
        }
        
        /// <summary>
        /// Runs the updatePin script for a keycode directly on the shared connection under
        /// _threadLocker, like UpdateExamXml.
        /// </summary>
        public void UpdatePinIfNotSet(string keycode, string pin)
        {
            lock (_threadLocker)
            {
                using (var cmd = new SQLiteCommand())
                {
                    try
                    {
                        cmd.CommandText = Properties.DataScripts.updatePin;

                        var param = new SQLiteParameter("@KEYCODE", System.Data.DbType.String);
                        param.Value = keycode;
                        cmd.Parameters.Add(param);

                        param = new SQLiteParameter("@PIN", System.Data.DbType.String);
                        param.Value = pin;
                        cmd.Parameters.Add(param);

                        if (_conn.State == System.Data.ConnectionState.Closed)
                            _conn.Open();

                        cmd.Connection = _conn;

                        cmd.ExecuteScalar();
                        return;
                    }
                    catch (SQLiteException s3Exception)
                    {
                        string strErrorMessage = s3Exception.Message;
                        if (s3Exception.InnerException != null)
                        {
                            strErrorMessage += s3Exception.InnerException.Message;
                        }

                        // The log entry is recorded under the name SetPinIfNotSetAlready, not the
                        // method's own name, so search the logs for that text.
                        Logging.Logger.GetInstance().LogCriticalError(strErrorMessage,
                            @"SetPinIfNotSetAlready",
                            @"DataBaseQueries",
                            1130);

                        // SQLite failures surface with the same UpsertStructureXmlError code that
                        // InsertStructureXml uses, so callers cannot tell the two apart by code.
                        throw new CCoreException(EErrorCodes.UpsertStructureXmlError);
                    }
                    catch (Exception ex)
                    {
                        // Any exception other than SQLiteException is logged and swallowed, and
                        // the method returns normally. The caller cannot tell such a failure from
                        // success.
                        Logging.Logger.GetInstance().LogException(ex,
                            @"SetPinIfNotSetAlready",
                            @"DataBaseQueries",
                            5008);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Stores one item's binary content along with its id, version, suffix, encryption mode and
        /// optional key, and returns the result of CallSqlCommand.
        /// </summary>
        public int StoreItem(string itemId,
            int itemVersion,
            string itemSuffix,
            byte[] itemContent,
            bool advancedEncryption,
            SecureString encryptedItemEncryptionKey)
        {
            using (var cmd = new SQLiteCommand())
            {
                var param = new SQLiteParameter("@ITEMID", System.Data.DbType.String);
                param.Value = itemId;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@ITEMVERSION", System.Data.DbType.Int32);
                param.Value = itemVersion;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@ITEMSUFFIX", System.Data.DbType.String);
                param.Value = itemSuffix;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@ITEMCONTENT", System.Data.DbType.Binary);
                param.Value = itemContent;
                cmd.Parameters.Add(param);

                param = new SQLiteParameter("@ADVANCEDENCRYPTION", System.Data.DbType.Boolean);
                // The Boolean-typed parameter is given the integer 1 or 0 rather than a bool. For
                // example, true is stored as 1.
                param.Value = advancedEncryption ? 1 : 0;
                cmd.Parameters.Add(param);

                // A null key is bound as DBNull, so the column gets SQL NULL. Otherwise
                // ToInsecureString converts the SecureString to an ordinary string, because the
                // parameter is typed as a string.
                var parameter = new SQLiteParameter("@ENCRYPTEDITEMENCRYPTIONKEY", System.Data.DbType.String)
                {
                    Value = encryptedItemEncryptionKey == null
                        ? (object)DBNull.Value
                        : new DpApiEncryption().ToInsecureString(encryptedItemEncryptionKey)
                };
                cmd.Parameters.Add(parameter);

                cmd.CommandText = Properties.DataScripts.insertItem;

                // Failures are reported under StoreItemError. Otherwise the caller gets the value
                // CallSqlCommand returns.
                return CallSqlCommand(cmd, EErrorCodes.StoreItemError);
            }
        }

    }
}
