/*
 * Stores uploaded documents, candidate interaction log rows, log-entry flag updates, per-exam
 * extension times and exam structure XML lookups in the shared SQLite connection `_conn`.
 * StoreDocument, BulkInsertNewLogEntries and GetExamExtensionTime hold `_threadLocker` themselves,
 * open `_conn` when it is closed and run their own commands. The other writers build a command and
 * hand it to CallSqlCommand or CallSqlCommandDataTable with an error code. The id-list methods
 * splice a filtered id string into the script text in place of `#idsList#`. The structure methods
 * read the stored encrypted XML and decrypt it with `_encryption`.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Xml;
using SecureClientCore.Local.Models;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using SecureClientCore.Utility;
using System.Data.SQLite;
using System.Linq;
using ECoreExceptionCodes = SecureClientCore.EErrorCodes;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        /// <summary>
        /// Returns the ExecuteNonQuery row count of DataScripts.storeDocument; a SQLiteException is
        /// logged and rethrown as CCoreException with QueryFailed.
        /// </summary>
        public int StoreDocument(int centralDocId, string itemId, string userFileName, DateTime uploadDate, int examInstanceId, byte[] documentContent, int documentType = 0)
        {
            // The lock covers parameter building, opening the connection and execution, and the
            // using disposes the command once the lock section ends.
            lock (_threadLocker) using (var cmd = new SQLiteCommand())
            {
                int numberOfRowsAffected;
                try
                {
                    cmd.CommandText = DataScripts.storeDocument;
                    var id = new SQLiteParameter("@TbCentralizedDocumentsUnmarkedId", DbType.Int32) { Value = centralDocId };
                    var uf = new SQLiteParameter("@ItemId", DbType.String) { Value = itemId };
                    var un = new SQLiteParameter("@UserFileName", DbType.String) { Value = userFileName };
                    var ud = new SQLiteParameter("@UploadDate", DbType.DateTime) { Value = uploadDate };
                    var ex = new SQLiteParameter("@ExamInstanceId", DbType.Int32) { Value = examInstanceId };
                    // A null content array is bound as DBNull so the column gets SQL NULL rather
                    // than an empty blob.
                    var dc = new SQLiteParameter("@DocumentContent", DbType.Binary) { Value = documentContent != null ? documentContent : (object)DBNull.Value };
                    var sc = new SQLiteParameter("@Sync", DbType.Int32) { Value = -1 };                                                                // Set always to -1                  
                    var dt = new SQLiteParameter("@DocumentType", DbType.Int32) { Value = documentType };
                    cmd.Parameters.Add(id);
                    cmd.Parameters.Add(uf);
                    cmd.Parameters.Add(un);
                    cmd.Parameters.Add(ud);
                    cmd.Parameters.Add(ex);
                    cmd.Parameters.Add(dc);
                    cmd.Parameters.Add(sc);
                    cmd.Parameters.Add(dt);

                    // The connection is opened lazily; GetExamExtensionTime closes it through
                    // CommandBehavior.CloseConnection, so any later call must reopen it.
                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    cmd.Connection = _conn;
                    numberOfRowsAffected = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    string errMsg = ex.Message;
                    // The inner exception message is appended directly to the outer message, with
                    // no separator, before logging.
                    if (ex.InnerException != null)
                        errMsg += ex.InnerException.Message;
                    _logger.LogCriticalError("Failed to store uploaded document : " + errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name, (int)ECoreExceptionCodes.QueryFailed);
                    throw new CCoreException(EErrorCodes.QueryFailed);
                }

                return numberOfRowsAffected;
            }
        }

        /// <summary>
        /// An eventType of zero or below returns -1 without touching the database; otherwise the
        /// count from CallSqlCommand is returned.
        /// </summary>
        public int InsertNewLogEntry(int examSessionId, string itemId, int eventType, string dataXML)
        {
            if (eventType <= 0) return -1;

            SQLiteCommand cmd = new SQLiteCommand() { CommandText = DataScripts.insertCandidateInteractionLog };
            
            var p1       = new SQLiteParameter("@ExamSessionId",       DbType.Int32)  { Value = examSessionId };
            // DBNull.Value.ToString() is an empty string, so a null itemId is stored as "" rather
            // than NULL; the same holds for dataXML.
            var p2       = new SQLiteParameter("@ItemId",              DbType.String) { Value = itemId ?? DBNull.Value.ToString() };
            // SourceTime is the current UTC time as text with millisecond precision, in the same
            // format BulkInsertNewLogEntries uses.
            var p3       = new SQLiteParameter("@SourceTime",          DbType.DateTime) { Value = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") };
            var p4       = new SQLiteParameter("@ExamLogEventType",    DbType.Int32)  { Value = eventType };
            var pDataXML = new SQLiteParameter("@Data", DbType.String) { Value = dataXML ?? DBNull.Value.ToString() };
            cmd.Parameters.Add(p1);
            cmd.Parameters.Add(p2);
            cmd.Parameters.Add(p3);
            cmd.Parameters.Add(p4);
            cmd.Parameters.Add(pDataXML);

            return CallSqlCommand(cmd, EErrorCodes.QueryFailed);
        }

        /// <summary>
        /// Inserts each entry with one reused command under the lock; the returned value is the row
        /// count of the last insert only, and 0 when logEntries is empty.
        /// </summary>
        public int BulkInsertNewLogEntries(IEnumerable<CandidateInteractionLogsEntry> logEntries)
        {
            SQLiteParameter p1, p2, p3, p4, pDataXML;
            SQLiteCommand cmd = new SQLiteCommand() { CommandText = DataScripts.insertCandidateInteractionLog };
            int result = 0;
            lock (_threadLocker)
            {
                try
                {
                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    cmd.Connection = _conn;

                    // Each entry runs its own ExecuteNonQuery, so when a SQLiteException stops the
                    // loop, the entries before it have already been executed.
                    foreach (CandidateInteractionLogsEntry log in logEntries)
                    {
                        p1 = new SQLiteParameter("@ExamSessionId", DbType.Int32) { Value = log.ExamSessionId };
                        // Clearing before adding is needed because the same command object carries
                        // the previous entry's parameters.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(p1);
                        p2 = new SQLiteParameter("@ItemId", DbType.String) { Value = log.ItemId ?? DBNull.Value.ToString() };
                        cmd.Parameters.Add(p2);
                        // The time comes from the entry itself, not from the clock, and is bound
                        // as a formatted string.
                        var time = log.GetDateTime();
                        p3 = new SQLiteParameter("@SourceTime", DbType.String) { Value = time.ToString("yyyy-MM-dd HH:mm:ss.fff") };
                        cmd.Parameters.Add(p3);
                        p4 = new SQLiteParameter("@ExamLogEventType", DbType.Int32) { Value = log.ExamLogEventType };
                        cmd.Parameters.Add(p4);
                        pDataXML = new SQLiteParameter("@Data", DbType.String) { Value = log.Data ?? DBNull.Value.ToString() };
                        cmd.Parameters.Add(pDataXML);
                        result = cmd.ExecuteNonQuery();
                    }
                }
                catch (SQLiteException ex)
                {
                    string errMsg = ex.Message;
                    if (ex.InnerException != null)
                        errMsg += ex.InnerException.Message;
                    _logger.LogCriticalError(errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name, (int)ECoreExceptionCodes.QueryFailed);
                    throw new CCoreException(EErrorCodes.QueryFailed);
                }
                finally
                {
                    // The command is disposed here because it is not in a using block; the
                    // connection stays open for other callers.
                    cmd.Dispose();
                }
                return result;
            }
        }

        public DataTable GetAllEntriesDirty()
        {
            SQLiteCommand cmd = new SQLiteCommand()
            {
                CommandText = DataScripts.getAllLogEntriesTharAreDirty,
            };

            // The query failure is reported through CallSqlCommandDataTable with
            // GetLogEntriesDirtyFailed.
            return CallSqlCommandDataTable(cmd, EErrorCodes.GetLogEntriesDirtyFailed);
        }

        public int ClearAllNotDirtyEntries(string idsList)
        {
            var cmd = new SQLiteCommand();
            cmd.CommandText = DataScripts.clearAllDirtyLogEntries;
            // The filtered id list replaces the `#idsList#` placeholder in the script text; a null
            // list removes the placeholder because String.Replace treats a null replacement as
            // empty.
            cmd.CommandText = cmd.CommandText.Replace("#idsList#", SanitizeIdsList(idsList));

            return CallSqlCommand(cmd, EErrorCodes.ClearLogEntriesFailed);
        }

        public int MarkEntriesAsNotDirty(string idsList)
        {
            var cmd = new SQLiteCommand();
            cmd.CommandText = DataScripts.updateLogEntriesAsNotDirty;
            // Same splice as ClearAllNotDirtyEntries, using the updateLogEntriesAsNotDirty script
            // and its own error code.
            cmd.CommandText = cmd.CommandText.Replace("#idsList#", SanitizeIdsList(idsList));

            return CallSqlCommand(cmd, EErrorCodes.MarkLogEntriesAsNotDirtyFailed);
        }

        /// <summary>
        /// Keeps only digits, commas, minus signs and whitespace; for example "1, 2;3x" becomes "1,
        /// 23". Null stays null.
        /// </summary>
        private static string SanitizeIdsList(string idsList)
        {
            if (idsList == null)
                return null;

            return new string(idsList.Where(c => (c >= '0' && c <= '9') || c == ',' || c == '-' || char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Returns false when no structure row exists. A node that is missing or has any text other
        /// than exactly "true" (case-sensitive) also returns false. Malformed XML makes LoadXml
        /// throw.
        /// </summary>
        public bool CheckForHumanMarkedExam(string examKeyCode)
        {
            string structure = GetDecryptedStructureXml(examKeyCode);
            if (string.IsNullOrEmpty(structure))
                return false;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(structure);
            return xmlDoc.SelectSingleNode("//ExamSessionData/PrimaryExam/SuppressScoring")?.InnerText == "true";
        }

        /// <summary>
        /// Uses the first matching row. A row whose UseLegacyEncryption value is DBNull makes the
        /// bool cast throw InvalidCastException.
        /// </summary>
        public string GetDecryptedStructureXml(string examKeyCode)
        {
            if (string.IsNullOrEmpty(examKeyCode))
                throw new ArgumentException("examKeyCode can not be null or empty!");

            DataTable result = GetEncryptedStructureEntry(examKeyCode);
            if (result.Rows.Count == 0)
                return string.Empty;

            string encStructureXml = result.Rows[0]["EncryptedStructureXml"].ToString();
            bool useLegacyEncryption = (bool)result.Rows[0]["UseLegacyEncryption"];

            // The legacy flag read from the row selects how the text is decrypted.
            return _encryption.Decrypt(encStructureXml, GetCurrentEncryptionFilename(), useLegacyEncryption);
        }

        /// <summary>
        /// Returns the stored ciphertext undecrypted and, unlike GetDecryptedStructureXml, does not
        /// check examKeyCode first.
        /// </summary>
        public string GetEncryptedStructureXml(string examKeyCode)
        {
            DataTable result = GetEncryptedStructureEntry(examKeyCode);

            if (result.Rows.Count == 0)
                return string.Empty;

            return result.Rows[0]["EncryptedStructureXml"].ToString();
        }

        public void SetExamExtensionTimeMin(string keyCode, int extensionTimeMin)
        {
            var cmd = new SQLiteCommand();
            cmd.CommandText = DataScripts.setExtensionTimeMin;
            var p1 = new SQLiteParameter("@KeyCode", DbType.String) { Value = keyCode };
            var p2 = new SQLiteParameter("@ExtensionTimeMin", DbType.Int32) { Value = extensionTimeMin };
            cmd.Parameters.Add(p1);
            cmd.Parameters.Add(p2);

            // The affected-row count from CallSqlCommand is discarded, so a keyCode that matches
            // no row goes unnoticed.
            CallSqlCommand(cmd, EErrorCodes.QueryFailed);
        }

        /// <summary>
        /// Returns -1 when no row matches; with several rows the loop keeps the last value read.
        /// </summary>
        public int GetExamExtensionTime(string keyCode)
        {
            lock (_threadLocker)
            using (var cmd = new SQLiteCommand())
            {
                int extensionTimeMin = -1;
                SQLiteDataReader reader;
                try
                {
                    cmd.CommandText = DataScripts.getExtensionTimeMin;
                    var p1 = new SQLiteParameter("@KeyCode", DbType.String) { Value = keyCode };
                    cmd.Parameters.Add(p1);

                    if (_conn.State == ConnectionState.Closed)
                        _conn.Open();
                    cmd.Connection = _conn;

                    // CloseConnection closes `_conn` when the reader is disposed, so the next call
                    // takes the open-if-closed branch.
                    using (reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                            extensionTimeMin = Convert.ToInt32(reader[0], CultureInfo.CurrentCulture);
                        reader.Close();
                    }
                }
                catch (SQLiteException ex)
                {
                    string errMsg = ex.Message;
                    if (ex.InnerException != null)
                        errMsg += ex.InnerException.Message;
                    // This path logs through Logger.GetInstance() instead of the `_logger` field
                    // used by the other methods here.
                    Logger.GetInstance().LogCriticalError(errMsg, this.GetType().Name, MethodBase.GetCurrentMethod().Name, (int)ECoreExceptionCodes.QueryFailed);
                    throw new CCoreException(EErrorCodes.QueryFailed);
                }

                return extensionTimeMin;
            }
        }
    }
}
