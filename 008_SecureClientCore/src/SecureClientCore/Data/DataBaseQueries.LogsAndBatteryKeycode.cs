/*
 * Stores and reads exam data in the local SQLite database: candidate interaction log rows, exam
 * structure XML, exam extension time and the battery test session's current keycode, and removes
 * an exam's item content. Log rows are inserted one at a time or in bulk, the dirty ones are read
 * back, and they are then marked not dirty or cleared by a comma-separated id list that is bound
 * as numbered parameters. Methods that run their own commands take _threadLocker, reopen _conn if
 * it is closed, and turn a SQLiteException into a logged critical error plus a CCoreException; the
 * others go through CallSqlCommand or CallSqlCommandDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using SecureClient.Common;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Local.Models;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;

namespace SecureClientCore.Data
{
    /// <summary>
    /// This class extens the database to include psesific queeries.
    /// </summary>
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Returns -1 without touching the database when eventType is zero or negative; otherwise
        /// returns whatever CallSqlCommand reports. A null itemId or dataXML is bound as
        /// DBNull.Value.ToString(), which is an empty string, so the row holds an empty string
        /// rather than SQL NULL.
        /// </summary>
        public int InsertNewLogEntry(int examSessionId, string itemId, int eventType, string dataXML)
        {
            if (eventType <= 0)
            {
                return -1;
            }

            var sqlCommand = new SQLiteCommand { CommandText = DataScripts.insertCandidateInteractionLog };
            sqlCommand.Parameters.Add(new SQLiteParameter("examSessionId", DbType.Int32) { Value = examSessionId });
            sqlCommand.Parameters.Add(new SQLiteParameter("itemId", DbType.String) { Value = itemId == null ? DBNull.Value.ToString() : (object)itemId });
            sqlCommand.Parameters.Add(new SQLiteParameter("eventType", DbType.Int32) { Value = eventType });
            // The timestamp is taken at insert time in UTC and bound as text: 24-hour clock,
            // milliseconds, and a trailing Z copied literally because Z is not a .NET format
            // specifier.
            sqlCommand.Parameters.Add(new SQLiteParameter("candidateActivityDateTime", DbType.DateTime) { Value = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffZ") });
            sqlCommand.Parameters.Add(new SQLiteParameter("dataXML", DbType.String) { Value = dataXML == null ? DBNull.Value.ToString() : (object)dataXML });
            return CallSqlCommand(sqlCommand, EErrorCodes.CannotUpdateDatabase);
        }

        /// <summary>
        /// Reuses one command for every entry, clearing and rebuilding its parameters each pass,
        /// all under _threadLocker so no other locked query interleaves. The return value is the
        /// row count of the last executed insert only, and 0 when logEntries is empty.
        /// </summary>
        public int BulkInsertNewLogEntries(IEnumerable<CandidateInteractionLogsEntry> logEntries)
        {
            var sqlCommand = new SQLiteCommand();
            sqlCommand.CommandText = DataScripts.insertCandidateInteractionLog;

            lock (_threadLocker)
            {
                using (sqlCommand)
                {
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        sqlCommand.Connection = _conn;
                        int numberOfRowsAffected = 0;
                        foreach (CandidateInteractionLogsEntry entry in logEntries)
                        {
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add(new SQLiteParameter("examSessionId", DbType.Int32) { Value = entry.ExamSessionId });
                            sqlCommand.Parameters.Add(new SQLiteParameter("itemId", DbType.String) { Value = entry.ItemId == null ? DBNull.Value.ToString() : (object)entry.ItemId });
                            sqlCommand.Parameters.Add(new SQLiteParameter("eventType", DbType.Int32) { Value = entry.ExamLogEventType });
                            // The stored time comes from the entry itself, not from the clock, so
                            // replayed entries keep their original times in the same text format
                            // as InsertNewLogEntry.
                            var date = entry.GetDateTime();
                            sqlCommand.Parameters.Add(new SQLiteParameter("candidateActivityDateTime", DbType.DateTime) { Value = date.ToString("yyyy-MM-dd HH:mm:ss.fffZ") });
                            sqlCommand.Parameters.Add(new SQLiteParameter("dataXML", DbType.String) { Value = entry.Data == null ? DBNull.Value.ToString() : (object)entry.Data });
                            numberOfRowsAffected = sqlCommand.ExecuteNonQuery();
                        }

                        return numberOfRowsAffected;
                    }
                    catch (SQLiteException ex)
                    {
                        // Only SQLiteException is caught here; the inner message is appended with
                        // no separator, then logged before the typed exception is thrown.
                        var message = ex.Message;
                        if (ex.InnerException != null)
                        {
                            message += ex.InnerException.Message;
                        }

                        _logger.LogCriticalError(message, nameof(BulkInsertNewLogEntries),
                            $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}", EErrorCodes.CannotUpdateDatabase);
                        throw new CCoreException(EErrorCodes.CannotUpdateDatabase); ;
                    }
                }
            }
        }

        public DataTable GetAllEntriesDirty()
        {
            SQLiteCommand sqlCommand = new SQLiteCommand { CommandText = DataScripts.getAllLogEntriesTharAreDirty };
            return CallSqlCommandDataTable(sqlCommand, EErrorCodes.CannotAccessDatabase);
        }

        /// <summary>
        /// The script text contains an &lt;ids-list&gt; placeholder that is replaced by generated
        /// parameter names, so the ids are bound as values and never pasted into the SQL. If
        /// idsList is null, empty or all blanks, the placeholder becomes an empty string.
        /// </summary>
        public int ClearAllNotDirtyEntries(string idsList)
        {
            var sqlCommand = new SQLiteCommand();
            sqlCommand.CommandText = DataScripts.clearAllDirtyLogEntries;
            sqlCommand.CommandText = sqlCommand.CommandText.Replace("<ids-list>", AddIdsListParameters(sqlCommand, idsList));
            return CallSqlCommand(sqlCommand, EErrorCodes.CannotUpdateDatabase);
        }

        /// <summary>
        /// Same placeholder expansion as ClearAllNotDirtyEntries, applied to the update script, so
        /// both take the same idsList format.
        /// </summary>
        public int MarkEntriesAsNotDirty(string idsList)
        {
            var sqlCommand = new SQLiteCommand();
            sqlCommand.CommandText = DataScripts.updateLogEntriesAsNotDirty;
            sqlCommand.CommandText = sqlCommand.CommandText.Replace("<ids-list>", AddIdsListParameters(sqlCommand, idsList));
            return CallSqlCommand(sqlCommand, EErrorCodes.CannotUpdateDatabase);
        }

        private static string AddIdsListParameters(SQLiteCommand sqlCommand, string idsList)
        {
            var parameterNames = new List<string>();
            if (!string.IsNullOrEmpty(idsList))
            {
                foreach (var id in idsList.Split(','))
                {
                    var trimmedId = id.Trim();
                    if (trimmedId.Length == 0)
                    {
                        continue;
                    }

                    // The index comes from the count of names already added rather than the split
                    // position, so skipped blanks leave no gaps in the numbering.
                    var parameterName = "@id" + parameterNames.Count.ToString(CultureInfo.InvariantCulture);
                    sqlCommand.Parameters.Add(new SQLiteParameter(parameterName, DbType.String) { Value = trimmedId });
                    parameterNames.Add(parameterName);
                }
            }

            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Returns false when the keycode has no stored structure. Otherwise it parses the
        /// decrypted XML, finds the first Test element at any depth and compares its text,
        /// case-sensitively, with HUMMARK_DC. Malformed XML makes LoadXml throw, and an empty
        /// keycode throws ArgumentException from GetDecryptedStructureXml.
        /// </summary>
        public bool CheckForHumanMarkedExam(string examKeyCode)
        {
            var rawXmlOfExamStructure = this.GetDecryptedStructureXml(examKeyCode);
            if (string.IsNullOrEmpty(rawXmlOfExamStructure))
                return false;

            XmlDocument examDoc = new XmlDocument();
            examDoc.LoadXml(rawXmlOfExamStructure);

            return examDoc.SelectSingleNode("//Test")?.InnerText == "HUMMARK_DC";
        }

        /// <summary>
        /// Reads only the first row returned by GetExamTable and returns an empty string when there
        /// is none. The row's IsEncrypted flag is passed to Decrypt along with the local-data
        /// password, so plain and encrypted rows both go through this one call. The bool cast
        /// throws if that column holds DBNull.
        /// </summary>
        public string GetDecryptedStructureXml(string examKeyCode)
        {
            if (string.IsNullOrEmpty(examKeyCode))
            {
                throw new ArgumentException("Exam Keycode can't be empty");
            }

            DataTable examTable = this.GetExamTable(examKeyCode);
            if (examTable.Rows.Count == 0)
            {
                return string.Empty;
            }

            string encryptedStructureXml = examTable.Rows[0]["ExamStructureXML"].ToString();
            var isEncrypted = (bool)examTable.Rows[0]["IsEncrypted"];

            var decryptedStructureXml =
                _encryption.Decrypt(
                    encryptedStructureXml,
                    this.GetEncryptionPasswordForLocalData(),
                    isEncrypted);

            return decryptedStructureXml;
        }

        /// <summary>
        /// Unlike the decrypted variant, this does not check the keycode and returns the stored
        /// column text as is, whatever the IsEncrypted flag says.
        /// </summary>
        public string GetEncryptedStructureXml(string examKeyCode)
        {
            var examTable = this.GetExamTable(examKeyCode);

            return examTable.Rows.Count == 0 ? string.Empty : examTable.Rows[0]["ExamStructureXML"].ToString();
        }

        /// <summary>
        /// The row count from CallSqlCommand is discarded, so a keycode that matches no row is not
        /// reported.
        /// </summary>
        public void SetExamExtensionTimeMin(string keyCode, int extensionTimeMin)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = DataScripts.setExtensionTimeMin;
            cmd.Parameters.Add(new SQLiteParameter("@keyCode", DbType.String));
            cmd.Parameters["@keyCode"].Value = keyCode;
            cmd.Parameters.Add(new SQLiteParameter("@extensionTimeMin", DbType.Int32));
            cmd.Parameters["@extensionTimeMin"].Value = extensionTimeMin;
            this.CallSqlCommand(cmd, EErrorCodes.CannotUpdateDatabase);
        }

        /// <summary>
        /// Returns -1 when the query yields no rows. The loop reads every row, so if more than one
        /// matches, the last value read wins. A SQLiteException is logged and rethrown as
        /// CCoreException with CannotAccessDatabase.
        /// </summary>
        public int GetExamExtensionTime(string keyCode)
        {
            lock (_threadLocker)
            {
                var extensionTime = -1;
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    try
                    {
                        command.CommandText = DataScripts.getExtensionTimeMin;
                        command.Parameters.Add(new SQLiteParameter("@keyCode", DbType.String));
                        command.Parameters["@keyCode"].Value = keyCode;
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        command.Connection = _conn;
                        SQLiteDataReader myReader = command.ExecuteReader();
                        while (myReader.Read())
                        {
                            extensionTime = Convert.ToInt32(myReader[0], CultureInfo.CurrentCulture);
                        }

                        myReader.Close();
                        return extensionTime;
                    }
                    catch (SQLiteException ex)
                    {
                        var message = ex.Message;
                        if (ex.InnerException != null)
                        {
                            message += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(message, nameof(GetExamExtensionTime), $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}", EErrorCodes.CannotAccessDatabase);
                        throw new CCoreException(EErrorCodes.CannotAccessDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when there is no row. Otherwise it returns the first column of the first
        /// row, which Convert.ToString turns into an empty string if the stored value is DBNull.
        /// </summary>
        public string GetBatteryTestSessionCurrentKeycode()
        {
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand(DataScripts.getBatteryTestSessionCurrentKeycode, _conn))
                {
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            string currentKeycode = null;
                            if (reader.Read())
                            {
                                currentKeycode = Convert.ToString(reader[0]);
                            }

                            return currentKeycode;
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        var message = ex.Message;
                        if (ex.InnerException != null)
                        {
                            message += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(message, nameof(GetBatteryTestSessionCurrentKeycode), $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}", EErrorCodes.CannotAccessDatabase);
                        throw new CCoreException(EErrorCodes.CannotAccessDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// An upsert in two steps: it tries an update first and inserts only when the update
        /// reports zero affected rows. It therefore depends on
        /// UpdateBatteryTestSessionCurrentKeycode returning the affected row count.
        /// </summary>
        public void UpdateOrInsertBatteryTestSessionCurrentKeycode(string currentKeycode)
        {
            if (UpdateBatteryTestSessionCurrentKeycode(currentKeycode) == 0)
            {
                InsertBatteryTestSessionCurrentKeycode(currentKeycode);
            }
        }

        /// <summary>
        /// Runs the delete script without parameters and ignores how many rows it removed, so
        /// calling it when nothing is stored is not an error.
        /// </summary>
        public void DeleteBatteryTestSessionCurrentKeycode()
        {
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand(DataScripts.deleteBatteryTestSessionCurrentKeycode, _conn))
                {
                    try
                    {
                        if (_conn.State == ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException ex)
                    {
                        var message = ex.Message;
                        if (ex.InnerException != null)
                        {
                            message += ex.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(message, nameof(DeleteBatteryTestSessionCurrentKeycode), $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}", EErrorCodes.CannotAccessDatabase);
                        throw new CCoreException(EErrorCodes.CannotAccessDatabase);
                    }
                }
            }
        }

        /// <summary>
        /// For each item content linked to keycode whose ItemId is not in excludeItemIds (exact,
        /// case-sensitive match), it looks up the keycodes that use that content. If that lookup
        /// has rows, only this keycode's link is removed. If not, the content itself is deleted as
        /// well, unless ASSUME_CONTENT_IS_IN_USE_AT_DELETION is set. A null excludeItemIds makes
        /// Contains throw, and a non-integer ItemContentId makes int.Parse throw.
        /// </summary>
        public void DeleteExamItems(string keycode, string[] excludeItemIds)
        {
            DataTable itemContentIds = GetItemContentIdsForKeycode(keycode);
            if (itemContentIds == null)
            {
                throw new CCoreException(EErrorCodes.CannotAccessDatabase);
            }

            foreach (DataRow row in itemContentIds.Rows)
            {
                int itemContentId = int.Parse(row["ItemContentId"].ToString());
                string itemId = row["ItemId"].ToString();
                if (excludeItemIds.Contains(itemId))
                {
                    continue;
                }

                DataSet keycodesForItem = null;
                // A null DataSet means the lookup failed, which is different from an empty result;
                // an empty result means the content may be deleted.
                GetKeycodesForItemContentId(keycode, itemContentId, out keycodesForItem);
                if (keycodesForItem == null)
                {
                    _logger.LogCriticalError("Could not read the keycodes that use the item content", nameof(DeleteExamItems), $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}", EErrorCodes.CannotAccessDatabase);
                    throw new CCoreException(EErrorCodes.CannotAccessDatabase);
                }

                DataTableReader keycodesReader = keycodesForItem.CreateDataReader();
                DateTime startTime = DateTime.Now;
                if (keycodesReader.HasRows)
                {
                    DeleteKeycodeItemLink(itemContentId, keycode);
                }
                else
                {
                    // When this constant is true, content that no other keycode uses is still
                    // kept, and only the link row goes.
                    if (!ConstantsFactory.GetConstants().ASSUME_CONTENT_IS_IN_USE_AT_DELETION)
                    {
                        DeleteItemForExam(itemContentId);
                    }

                    DeleteKeycodeItemLink(itemContentId, keycode);
                }

                DateTime endTime = DateTime.Now;
                // Seconds is the whole-second component of the span, so a deletion that takes 1.8
                // seconds logs 1, and one that takes 75 seconds logs 15.
                TimeSpan timeTaken = endTime.Subtract(startTime);
                _logger.LogDebugEvent(
                    string.Concat("Deleted item content ", itemContentId.ToString(), " in ", timeTaken.Seconds.ToString(), " seconds"),
                    nameof(DeleteExamItems),
                    $@"{Directory.GetCurrentDirectory()}\{FilesForCheck.ACDatabase}",
                    EErrorCodes.NoError);
            }

            // The download flag is cleared only after every item has been handled; an exception
            // thrown earlier in the loop leaves it set.
            SetExamContentDownloadFlag(keycode, false);
        }
    }
}
