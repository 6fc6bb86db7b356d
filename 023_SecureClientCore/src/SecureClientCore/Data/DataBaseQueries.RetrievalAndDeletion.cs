/*
 * Reads exam, student and centre data out of the local SQLite database and removes or schedules
 * removal of exam records. The retrieval methods take the shared _threadLocker lock, reopen _conn
 * if it is closed, and run a script from DataScripts. GetExams and GetFailedExamKeyCodes fill a
 * fresh DataSet, while the XML getters read the first column of the first row. Database failures
 * are logged and rethrown as CCoreException, except in GetCandidateInfo, which logs and returns
 * empty strings. The deletion methods only build parameterised commands and pass them, with an
 * error code, to CallSqlCommand.
 */
using Autofac.Extras.AggregateService;
using Surpass.Common.Utility.Xml;
using Surpass.Common.Errors;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security;
using System.Xml;
using Autofac;
using Easy.MessageHub;
using SecureClientCore.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Properties;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using System.Web;
using System.Web.Services;

namespace SecureClientCore.Data
{
    /// <summary>
    /// This class holds all SQL calls.
    /// </summary>
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        #region IData Members

        #region Retrievals

        /// <summary>
        /// Select all imported exam details from the database where didnt failed schema validation.
        /// </summary>
        public void GetExams(out DataSet myResultSet)
        {
            // All access to the shared _conn goes through _threadLocker, so the open-check and the
            // query cannot interleave with another thread using the same connection.
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand())
                {
                    try
                    {
                        // The DataSet is created inside the try so the out parameter is assigned
                        // on success; every catch throws, so callers never see it unassigned.
                        myResultSet = new DataSet();
                        // The connection may have been closed elsewhere, so it is reopened on
                        // demand rather than assumed open.
                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        command.Connection = _conn;


                        command.CommandText = DataScripts.getExams;
                        command.Connection = _conn;
                        var dataAdaptor = new SQLiteDataAdapter(command);
                        // Fill adds one DataTable per result set returned by the getExams script;
                        // an empty result still yields a table with no rows.
                        dataAdaptor.Fill(myResultSet);


                    }
                    catch (SQLiteException exp)
                    {
                        // The inner exception's message is appended directly after the outer one,
                        // with no separator, so the log keeps both.
                        var msg = exp.Message;
                        if (exp.InnerException != null)
                            msg += exp.InnerException.Message;
                        Logger.GetInstance()
                           .LogCriticalError("DataBaseQueries::GetExams Exception: " + msg, nameof(DataBaseQueries), "GetExams",
                                1210);
                        // Callers only receive InvalidParam; the original SQLite detail survives
                        // only in the log entry written above.
                        throw new CCoreException(EErrorCodes.InvalidParam);
                    }
                    catch (Exception exp)
                    {
                        var msg = exp.Message;
                        if (exp.InnerException != null)
                            msg += exp.InnerException.Message;
                        Logger.GetInstance()
                           .LogCriticalError("DataBaseQueries::GetExams Exception: " + msg, nameof(DataBaseQueries), "GetExams",
                                211);
                        throw new CCoreException(EErrorCodes.InvalidParam);
                    }
                }
            }
        }

        /// <summary>
        /// Select all imported exam details from the database that failed schema validation.
        /// </summary>
        public void GetFailedExamKeyCodes(out DataSet myResultSet)
        {
            // Same pattern as GetExams, but it runs the script for exams that failed schema
            // validation.
            lock (_threadLocker)
            {
                using (var command = new SQLiteCommand())
                {
                    try
                    {
                        myResultSet = new DataSet();
                        if (_conn.State == ConnectionState.Closed) _conn.Open();
                        command.Connection = _conn;


                        command.CommandText = DataScripts.getFailedExamKeyCodes;
                        command.Connection = _conn;
                        var dataAdaptor = new SQLiteDataAdapter(command);
                        dataAdaptor.Fill(myResultSet);


                    }
                    catch (SQLiteException exp)
                    {
                        var msg = exp.Message;
                        if (exp.InnerException != null)
                            msg += exp.InnerException.Message;
                        Logger.GetInstance()
                           .LogCriticalError("DataBaseQueries::GetFailedExamKeyCodes Exception: " + msg,
                                nameof(DataBaseQueries), "GetFailedExamKeyCodes", 1211);
                        throw new CCoreException(EErrorCodes.InvalidParam);
                    }
                    catch (Exception exp)
                    {
                        var msg = exp.Message;
                        if (exp.InnerException != null)
                            msg += exp.InnerException.Message;
                        Logger.GetInstance()
                           .LogCriticalError("DataBaseQueries::GetFailedExamKeyCodes Exception: " + msg,
                                nameof(DataBaseQueries), "GetFailedExamKeyCodes", 212);
                        throw new CCoreException(EErrorCodes.InvalidParam);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the full Student xml OR reduced Student xml depending on whether the exam requires unique candidate identifiers
        /// </summary> 
        public void GetStudentXml(string keycode, out string studentString)
        {
            // Unlike the DataSet getters, this reads a single value through a reader, which the
            // finally block closes together with the command.
            lock (_threadLocker)
            {
                SQLiteDataReader myReader = null;
                var command = new SQLiteCommand();
                try
                {
                    command = new SQLiteCommand();
                    var keycodeParameter = new SQLiteParameter("@keycode", System.Data.DbType.String);

                    //get the Student xml using the keycode
                    keycodeParameter.Value = keycode;
                    command.Parameters.Add(keycodeParameter);

                    // The @keycode name added above must match the placeholder used in
                    // DataScripts.getStudentXML for the value to bind.
                    command.CommandText = DataScripts.getStudentXML;
                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    command.Connection = _conn;


                    myReader = command.ExecuteReader();
                    myReader.Read();
                    // Only the first column of the first returned row is used, converted with
                    // ToString; any further rows are ignored.
                    studentString = myReader[0].ToString();
                   
                }
                catch (SQLiteException exp)
                {
                    var msg = exp.Message;
                    if (exp.InnerException != null)
                        msg += exp.InnerException.Message;
                    Logger.GetInstance()
                       .LogCriticalError("DataBaseCommands::GetStudentXml Exception: " + msg, nameof(DataBaseQueries),
                            "GetStudentXml", 213);
                    throw new CCoreException(EErrorCodes.SQLStatementFailed);
                }
                finally
                {
                    // Disposing in finally releases the command and reader whether the read
                    // succeeded or the SQLite catch rethrew.
                    command.Dispose();
                    myReader?.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets candidate & exam info for use by components without access to the full structure.xml or Student.xml.
        /// {structure:ExamName, structure:QualiticationName:, STUDENT: forename, surname}
        /// </summary>
        /// <param name="examName"></param>
        /// <param name="qualificationName"></param> 
        /// <param name="candidateName"></param>
        public void GetCandidateInfo(string keycode, out string examName, out string qualificationName, out string candidateName)
        {
            // Out parameters must be assigned before any return, and the catches below do not
            // rethrow, so these empty defaults are what a caller gets on any failure.
            examName = String.Empty;
            qualificationName = String.Empty;
            candidateName = String.Empty;

            try
            {
                string studentString = String.Empty, structureString = String.Empty; 

                XmlDocument studentDoc = new XmlDocument();
                XmlDocument structureDoc = new XmlDocument();

                // GetStudentXml takes _threadLocker itself; this method does not lock, so the
                // student and structure reads are two separate steps.
                GetStudentXml(keycode, out studentString);
                structureString = GetDecryptedStructureXml(keycode);
                
                studentDoc.LoadXml(studentString);
                structureDoc.LoadXml(structureString);

                // SelectSingleNode returns null when the path is absent, which throws here and is
                // caught below, leaving the remaining outputs empty.
                examName = structureDoc.SelectSingleNode(@"//STRUCTURE/ExamName").InnerText; ;
                qualificationName = structureDoc.SelectSingleNode(@"//STRUCTURE/QualificationName").InnerText;
                // The candidate name is built as forename, one space, surname, for example "Ann"
                // and "Lee" give "Ann Lee".
                candidateName = studentDoc.SelectSingleNode("//STUDENT/Candidates_Forenames").InnerText + " " + studentDoc.SelectSingleNode("//STUDENT/Candidates_Surname").InnerText;
            }
            catch (CCoreException exp)
            {
                // A CCoreException from GetStudentXml or the structure lookup is logged and
                // swallowed, so the caller cannot tell failure from empty data except by the empty
                // strings.
                var msg = exp.Message;
                Logger.GetInstance().LogCriticalError("DataBaseQueries::GetStudentXml Exception: " + msg, nameof(DataBaseQueries), "GetStudentXml", 1212);
            }
            catch (Exception exp)
            {
                // Any other error, such as malformed XML or a missing node, is also logged and
                // swallowed rather than rethrown.
                Logger.GetInstance().LogCriticalError("DataBaseQueries::GetStudentXml Exception: " + exp.Message, nameof(DataBaseQueries), "GetStudentXml", 214);
            }
        }

        /// <summary>
        /// Gets Centre.xml
        /// </summary> 
        public void GetCentreXml(string keycode, out string centreString)
        {
            // Same single-value read as GetStudentXml, taking the first column of the first row
            // from DataScripts.getCentreXml.
            lock (_threadLocker)
            {
                var command = new SQLiteCommand();
                SQLiteDataReader myReader = null;
                try
                {
                    command = new SQLiteCommand();
                    var keycodeParameter = new SQLiteParameter("@keycode", System.Data.DbType.String);

                    keycodeParameter.Value = keycode;
                    command.Parameters.Add(keycodeParameter);

                    command.CommandText = DataScripts.getCentreXml;
                    if (_conn.State == ConnectionState.Closed) _conn.Open();
                    command.Connection = _conn;


                    myReader = command.ExecuteReader();
                    myReader.Read();
                    // As with the student XML, only the first row's first column is returned, as
                    // its string form.
                    centreString = myReader[0].ToString();
                    
                }
                catch (SQLiteException exp)
                {
                    var msg = exp.Message;
                    if (exp.InnerException != null)
                        msg += exp.InnerException.Message;
                    Logger.GetInstance()
                       .LogCriticalError("DataBaseCommands::GetCentreXml Exception: " + msg, nameof(DataBaseQueries),
                            "GetCentreXml", 1213);
                    throw new CCoreException(EErrorCodes.SQLStatementFailed);
                }
                finally
                {
                    command.Dispose();
                    myReader?.Dispose();
                }
            }
        }

        #endregion Retrievals

        #region Item Retrieval

        public byte[] RetrieveItem(string itemId, int itemVersion,
            string itemSuffix)
        {
            // The first lookup uses the caller's suffix string as given.
            var result = RetrieveItemVersioned(itemId, itemVersion, itemSuffix);
            if (result == null)
            {
                // If nothing is found with the given suffix, the lookup is retried with
                // DBNull.Value as the suffix; if both return null, null is passed back to the
                // caller.
                result = RetrieveItemVersioned(itemId, itemVersion, DBNull.Value);
            }
            
            return result;
        }

        public SecureString GetEncryptedItemEncryptionKey(string itemId,
            int itemVersion,
            string itemSuffix)
        {
            
            // This passes straight through to the versioned lookup with the same arguments and,
            // unlike RetrieveItem, has no DBNull fallback.
            return GetEncryptedItemEncryptionKeyVersioned(itemId, itemVersion, itemSuffix);
        }

        #endregion ItemRetrieval

        #region Deletion

        public int DeleteItemForExam(int itemContentId)
        {
            var command = new SQLiteCommand();
            // The parameter name is built from DataScripts.TID so it matches the placeholder in
            // DataScripts.deleteExamItems; the two must change together.
            var itemId = new SQLiteParameter("@" + DataScripts.TID, System.Data.DbType.Int32);

            itemId.Value = itemContentId;
            command.Parameters.Add(itemId);

            command.CommandText = DataScripts.deleteExamItems;
            // The value CallSqlCommand returns is handed back unchanged, and VIEW_StaleData is the
            // error code supplied for this command.
            return CallSqlCommand(command, EErrorCodes.VIEW_StaleData);
        }

        /// <summary>
        /// Sets the Exam record to indicate the date and time after which the submitted exam can be deleted.
        /// </summary>
        /// <param name="keyCode"></param>
        public int SetExamDeletionDate(string keyCode)
        {
            var command = new SQLiteCommand();
            // Both parameter names come from DataScripts constants, so renaming a placeholder in
            // setExamDeletionDate needs the matching constant changed too.
            var keycode = new SQLiteParameter("@" + DataScripts.KEY_CODE, System.Data.DbType.String);
            var examDeletionDate = new SQLiteParameter("@" + DataScripts.DATE_TO_DELETE_SUBMITTED_EXAM, System.Data.DbType.DateTime);

            keycode.Value = keyCode;
            command.Parameters.Add(keycode);

            // The deletion date is local time plus the configured delay in days; for example, with
            // a delay of 3 and a call at 10:00, the stored value is 10:00 three days later.
            examDeletionDate.Value = DateTime.Now.AddDays(ConstantsFactory.GetConstants().LOCAL_DAYS_TO_DELAY_SUBMITTED_EXAM_DELETION);
            command.Parameters.Add(examDeletionDate);

            command.CommandText = DataScripts.setExamDeletionDate;
            // This only records when the exam may be deleted; DeleteExam is the step that runs the
            // delete script.
            return CallSqlCommand(command, EErrorCodes.VIEW_StaleData);
        }

        public int DeleteExam(string keyCode)
        {
            // Deletion is keyed only by the key code; this method does not check the date set by
            // SetExamDeletionDate.
            var command = new SQLiteCommand();
            var keycode = new SQLiteParameter("@" + DataScripts.KEY_CODE, System.Data.DbType.String);

            keycode.Value = keyCode;
            command.Parameters.Add(keycode);

            command.CommandText = DataScripts.deleteExam;
            // DataBaseCommands_Delete is the error code supplied here, which differs from the
            // VIEW_StaleData code used by the other two commands.
            return CallSqlCommand(command, EErrorCodes.DataBaseCommands_Delete);
        }
        #endregion Deletion
        #endregion IData Members

    }
}
