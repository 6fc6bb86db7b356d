/*
 * Reads and writes exam rows in a local SQLite database: failed keycodes, the candidate and centre
 * XML for a keycode, item content, deletion scheduling and process monitor XML. The read methods
 * and UpdateProcessMonitorXml take the shared _threadLocker lock, open the shared _conn if it is
 * closed, and bind named parameters to SQL text taken from Properties.DataScripts. They log SQLite
 * failures and turn them into a CCoreException carrying EErrorCodes.SqlError. GetCandidateInfo
 * joins GetStudentXml with GetDecryptedStructureXml and reads both documents with XPath, logging
 * any error instead of throwing. The delete and deletion-date methods build a parameterised
 * command and pass it with an error code to CallSqlCommand, returning its int result.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Security;
using System.Security.Cryptography;

using SecureClientCore.Utility;
using SecureClientCore.Logging;
using Surpass.Common.Errors;
using System.Data;
using System.Data.SQLite;
using SecureClientCore.Model;

namespace SecureClientCore.Data
{
    public partial class DataBaseQueries : DataBase
    {
        /// <summary>
        /// Fills a new DataSet with the rows the getFailedExamKeyCodes script returns. Every
        /// failure path ends in a throw, so a caller only gets the DataSet when the query
        /// succeeded.
        /// </summary>
        public void GetFailedExamKeyCodes(out DataSet myResultSet)
        {
            // The lock serialises use of the single shared _conn, so two threads cannot open it or
            // run commands on it at the same time.
            lock (_threadLocker)
            {
                using (SQLiteCommand myCmd = new SQLiteCommand())
                {
                    try
                    {
                        myResultSet = new DataSet();

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        myCmd.Connection = _conn;

                        myCmd.CommandText = Properties.DataScripts.getFailedExamKeyCodes;

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        myCmd.Connection = _conn;

                        // The adapter runs the command and adds a table holding the result rows to
                        // myResultSet.
                        new SQLiteDataAdapter(myCmd).Fill(myResultSet);

                        return;
                    }
                    catch (SQLiteException e)
                    {
                        // The inner message is appended with no separator, so "A" and "B" are
                        // logged as "AB".
                        String errorMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errorMessage = errorMessage + e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(
                            "GetFailedExamKeyCodes: " + errorMessage,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
                            System.Reflection.MethodBase.GetCurrentMethod().Name);

                        // The caller only gets the error code; the SQLite message text goes to the
                        // log alone.
                        throw new CCoreException(EErrorCodes.SqlError);
                    }
                    catch (Exception e)
                    {
                        String errorMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errorMessage = errorMessage + e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(
                            "GetFailedExamKeyCodes: " + errorMessage,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
                            System.Reflection.MethodBase.GetCurrentMethod().Name);

                        throw new CCoreException(EErrorCodes.SqlError);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the first column of the first row the getStudentXML script yields for the
        /// keycode, as a string.
        /// </summary>
        public void GetStudentXml(string keycode, out string studentString)
        {

            lock (_threadLocker)
            {
                SQLiteDataReader myReader = null;
                using (SQLiteCommand myCmd = new SQLiteCommand())
                {
                    try
                    {
                        var paramKeyCode = new SQLiteParameter("param_keycode",
                            System.Data.DbType.String);

                        paramKeyCode.Value = keycode;

                        myCmd.CommandText = Properties.DataScripts.getStudentXML;
                        myCmd.Parameters.Add(paramKeyCode);

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        myCmd.Connection = _conn;

                        myReader = myCmd.ExecuteReader();

                        // The result of Read is not checked. Only SQLiteException is caught here,
                        // so any other exception, including one from reading with no current row,
                        // reaches the caller without being logged by this method.
                        myReader.Read();

                        // A database NULL becomes an empty string through DBNull.ToString.
                        // GetCandidateInfo's LoadXml then fails on it and logs the error.
                        studentString = myReader[0].ToString();
                        return;

                    }
                    catch (SQLiteException e)
                    {
                        String errorMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errorMessage = errorMessage + e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(
                            "GetExamCommunictaionUrl: " + errorMessage,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
                            System.Reflection.MethodBase.GetCurrentMethod().Name);

                        throw new CCoreException(EErrorCodes.SqlError);
                    }
                    finally
                    {
                        // Runs on both return and throw, closing the reader before the using block
                        // disposes the command.
                        if (myReader != null)
                        {
                            myReader.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers display names for a keycode from two XML sources: the candidate XML and the
        /// decrypted structure XML.
        /// </summary>
        public void GetCandidateInfo(string keycode, out string examName, out string qualificationName, out string candidateName)
        {
            // The outputs start empty so that every out parameter is assigned even when an
            // exception occurs. Values already set before a failure are kept: candidateName is
            // filled before the structure XML is read.
            examName = String.Empty;
            qualificationName = String.Empty;
            candidateName = String.Empty;

            try
            {
                string candidateString = string.Empty, structureString = string.Empty;
                XmlDocument candidateDocument = new XmlDocument();
                XmlDocument structureDocument = new XmlDocument();
                //Do query to get candidate xml
                GetStudentXml(keycode, out candidateString);
                candidateDocument.LoadXml(candidateString);
                // Takes the first Forename and Surname elements at any depth. For example, Ann and
                // Lee give "Ann Lee". If either element is missing, SelectSingleNode gives null
                // and reading InnerText throws, which the general catch logs.
                candidateName = candidateDocument.SelectSingleNode(".//Forename").InnerText + " " + candidateDocument.SelectSingleNode(".//Surname").InnerText;

                structureString = GetDecryptedStructureXml(keycode);
                structureDocument.LoadXml(structureString);

                // Takes the first Name element in document order anywhere in the structure, while
                // the next line only matches a Name directly under a Qualification element.
                examName = structureDocument.SelectSingleNode(".//Name").InnerText;
                qualificationName = structureDocument.SelectSingleNode(".//Qualification/Name").InnerText;
            }
            catch (CCoreException CCcoreException)
            {
                string errorMessage = CCcoreException.Message;
                Logger.GetInstance().LogCriticalError("Errors in GetCandidateInfo: " + errorMessage, "SecureClientCore.Data.DataBaseQueries", "GetCandidateInfo");
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError("Errors in GetCandidateInfo: " + e.Message, "SecureClientCore.Data.DataBaseQueries", "GetCandidateInfo");
            }
        }

        /// <summary>
        /// Follows the same read pattern as GetStudentXml, but returns the first column of the
        /// first getCentreXml row for the keycode.
        /// </summary>
        public void GetCentreXml(string keycode, out string centreString)
        {

            lock (_threadLocker)
            {
                using (SQLiteCommand myCmd = new SQLiteCommand())
                {
                    SQLiteDataReader myReader = null;
                    try
                    {
                        var paramKeyCode = new SQLiteParameter("param_keycode", System.Data.DbType.String);

                        paramKeyCode.Value = keycode;

                        myCmd.CommandText = Properties.DataScripts.getCentreXml;
                        myCmd.Parameters.Add(paramKeyCode);

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        myCmd.Connection = _conn;

                        myReader = myCmd.ExecuteReader();
                        myReader.Read();

                        centreString = myReader[0].ToString();
                        return;

                    }
                    catch (SQLiteException e)
                    {
                        String errorMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errorMessage = errorMessage + e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(
                            "GetCentreXml: " + errorMessage,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
                            System.Reflection.MethodBase.GetCurrentMethod().Name);

                        throw new CCoreException(EErrorCodes.SqlError);
                    }
                    finally
                    {
                        if (myReader != null)
                        {
                            myReader.Dispose();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Retrieve a paper .png file based on its itemId
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public byte[] RetrieveItem(string itemId, int itemVersion, string itemSuffix)
        {
            // Looks up the item with the given suffix first. If that gives null, it retries once
            // with DBNull.Value as the suffix. If both return null, the caller receives null.
            byte[] item = RetrieveItemPrivate(itemId, itemVersion, itemSuffix);
            if (item is null)
            {
                item = RetrieveItemPrivate(itemId, itemVersion, DBNull.Value);
            }

            return item;
        }

        public System.Security.SecureString GetEncryptedItemEncryptionKey(string itemId, int itemVersion, string itemSuffix)
        {
            // Passes the call straight through, so any lookup or error handling is whatever the
            // private method does.
            return GetEncryptedItemEncryptionKeyPrivate(itemId, itemVersion, itemSuffix);
        }

        /// <summary>
        /// Delete item content
        /// </summary>
        /// <param name="itemContentId"></param>
        /// <returns></returns>
        public int DeleteItemForExam(int itemContentId)
        {
            // Binds the content id as an Int32 parameter. The error code passed on is an
            // EErrorCodes value whose number is SqlError's number plus DeletePaperImage's number.
            using (SQLiteCommand myCmd = new SQLiteCommand())
            {
                var paramItemId = new SQLiteParameter("param_ItemContentId",
                    System.Data.DbType.Int32);

                paramItemId.Value = itemContentId;

                myCmd.Parameters.Add(paramItemId);
                myCmd.CommandText = Properties.DataScripts.deleteExamItems;

                // The return value is whatever int CallSqlCommand gives back for this command.
                return CallSqlCommand(myCmd, EErrorCodes.SqlError + (int)EErrorCodes.DeletePaperImage);
            }
        }

        /// <summary>
        /// Sets the exam deletion date so that the application can be removed later. 
        /// </summary>
        /// <param name="keyCode"></param>
        /// <returns></returns>
        public int SetExamDeletionDate(string keyCode)
        {
            // Stores a future deletion date for the keycode instead of deleting the exam now.
            using (SQLiteCommand myCmd = new SQLiteCommand())
            {
                var paramKeycode = new SQLiteParameter("param_keycode", System.Data.DbType.String);
                paramKeycode.Value = keyCode;
                myCmd.Parameters.Add(paramKeycode);

                var paramDate = new SQLiteParameter("param_deletion_date", System.Data.DbType.DateTime);
                // DateTime.Now is local time, so the stored date is local too. If the constant
                // were 7, a call at 10:00 would store 10:00 seven days later.
                paramDate.Value = DateTime.Now.AddDays(ConstantsFactory.GetConstants().LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION);
                myCmd.Parameters.Add(paramDate);


                myCmd.CommandText = Properties.DataScripts.setExamDeletionDate;

                // Uses the plain SqlError code, unlike DeleteItemForExam's combined code.
                return CallSqlCommand(myCmd, EErrorCodes.SqlError);
            }
        }


        /**
         *Delete a single exam
         */
        public int DeleteExam(string keyCode)
        {
            // Binds only the keycode. Which rows are removed is decided by the deleteExam script
            // text.
            using (SQLiteCommand myCmd = new SQLiteCommand())
            {
                var paramKeycode = new SQLiteParameter("param_keycode",
                    System.Data.DbType.String);

                paramKeycode.Value = keyCode;

                myCmd.Parameters.Add(paramKeycode);

                myCmd.CommandText = Properties.DataScripts.deleteExam;

                return CallSqlCommand(myCmd, EErrorCodes.SqlError);
            }
        }

        /**
         *Update the zalnolia basic check process monitor xml
         */
        public void UpdateProcessMonitorXml(string keyCode, string processMonitorXml)
        {

            // Writes the process monitor XML for a keycode while holding the shared lock, using
            // the same open-if-closed step as the read methods.
            lock (_threadLocker)
            {
                using (SQLiteCommand myCmd = new SQLiteCommand())
                {
                    try
                    {

                        myCmd.CommandText = Properties.DataScripts.updateProcessMonitorXml;


                        // Parameter names must match the names used in the updateProcessMonitorXml
                        // script, because the script refers to them by name.
                        var paramKeycode = new SQLiteParameter("param_keycode", System.Data.DbType.String);
                        paramKeycode.Value = keyCode;
                        myCmd.Parameters.Add(paramKeycode);

                        var paramProcessMonitorXml = new SQLiteParameter("param_processmonitorxml",
                            System.Data.DbType.String);
                        paramProcessMonitorXml.Value = processMonitorXml;
                        myCmd.Parameters.Add(paramProcessMonitorXml);

                        if (_conn.State == System.Data.ConnectionState.Closed)
                        {
                            _conn.Open();
                        }

                        myCmd.Connection = _conn;


                        // ExecuteScalar runs the update and its returned value is discarded, so
                        // the caller gets no count of affected rows.
                        myCmd.ExecuteScalar();

                        return;

                    }
                    catch (SQLiteException e)
                    {
                        // Unlike the other methods, the log message has no method-name prefix; the
                        // method name is only passed as a separate argument.
                        String errorMessage = e.Message;
                        if (e.InnerException != null)
                        {
                            errorMessage = errorMessage + e.InnerException.Message;
                        }

                        Logger.GetInstance().LogCriticalError(
                            errorMessage,
                            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(),
                            System.Reflection.MethodBase.GetCurrentMethod().Name);

                        // Only SQLiteException is caught here, so any other exception reaches the
                        // caller unlogged and unconverted.
                        throw new CCoreException(EErrorCodes.SqlError);
                    }
                }
            }
        }
    }

}
