/*
 * Removes one exam, identified by the job's key code, from local disk and from the local data
 * store. RunForReal points the data access at a suffix taken from the key code, then DeleteExam
 * performs four steps in order: delete the exam's log file and folder, delete documents for each
 * session listed in the exam's XML, call DeleteExam on the store, and delete the exam items. The
 * first step that fails stops the rest. Failures are logged and mostly recorded as CSyncError
 * entries in m_errors rather than thrown.
 */
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CCleanUpJob : CJob
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private IData m_dataAccess;
        private readonly IHelperMethods m_helperMethods;

        /// <summary>
        /// Cleanup gets the highest job priority, and the runnable flag is stored as passed in. The
        /// helper methods, used here only for the local storage path, are built over an unmanaged
        /// DLL factory.
        /// </summary>
        public CCleanUpJob(bool runnable = true)
        {
            m_priority = EJobPriorities.Highest;
            m_runnable = runnable;
            var unmanagedDllFactory = new UnmanagedDllFactory();
            m_helperMethods = new CHelperMethods(unmanagedDllFactory);
        }

        /// <summary>
        /// An exception that escapes the cleanup is logged and recorded as a CSyncError with code
        /// -1 instead of propagating. One example is a short key code failing in RunForReal, or the
        /// data access failing to switch suffix.
        /// </summary>
        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                RunForReal(dataRef);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e);
                CSyncError newErrorInfoObject = new CSyncError(-1, e.Message, KeyCode, e);
                m_errors.Add(newErrorInfoObject);
            }
        }

        private void RunForReal(IData dataAccess)
        {
            m_dataAccess = dataAccess;
            // The suffix is everything from the fourteenth character of KeyCode on. A key code
            // shorter than 13 characters makes Substring throw ArgumentOutOfRangeException, which
            // Run catches.
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(13));
            DeleteExam();
        }

        /// <summary>
        /// Returns false as soon as one step fails. ClearDocumentsForExam reads the exam's sessions
        /// through GetExamsXml before m_dataAccess.DeleteExam is called, so keep that order when
        /// changing the steps.
        /// </summary>
        private bool DeleteExam()
        {
            string file;
            CSyncError deleteItemsFailedError;
            CSyncError failedDeleteExamListError;

            try
            {
                Logger.GetInstance().LogEvent(string.Format("Deleting local paper: '{0}' from SureScan data", KeyCode), "DeleteExamListJob", "DeleteExam", LogLevel.DEBUG);

                if (!DeleteItems())
                {
                    return false;
                }

                if (!ClearDocumentsForExam(KeyCode))
                {
                    return false;
                }

                m_dataAccess.DeleteExam(KeyCode);

                // Unlike the earlier steps, a failure here is only logged. DeleteExamItems adds no
                // CSyncError, so m_errors can stay empty even though the job stopped.
                if (!DeleteExamItems(KeyCode))
                {
                    return false;
                }
            }
            catch (IOException ex)
            {
                // Both handlers build the same DELETE_EXAM_ITEMS_FAILED error from the message
                // with any inner message appended directly. For example, "Access denied." plus
                // "Path busy." gives "Access denied.Path busy.".
                Logger.GetInstance().LogException(ex, "DeleteExamListJob", "DeleteExam");
                file = ex.Message;

                if (ex.InnerException != null)
                {
                    file += ex.InnerException.Message;
                }

                deleteItemsFailedError = new CSyncError(ErrorCodes.DELETE_EXAM_ITEMS_FAILED, file, KeyCode);
                m_errors.Add(deleteItemsFailedError);
                return false;
            }
            catch (Exception ex)
            {
                // This also catches the XmlException that ClearDocumentsForExam's LoadXml can
                // throw, because that parse sits outside its own try block.
                Logger.GetInstance().LogException(ex, "DeleteExamListJob", "DeleteExam");
                file = ex.Message;

                if (ex.InnerException != null)
                {
                    file += ex.InnerException.Message;
                }

                failedDeleteExamListError = new CSyncError(ErrorCodes.DELETE_EXAM_ITEMS_FAILED, file, KeyCode);
                m_errors.Add(failedDeleteExamListError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Paths are formed by plain string concatenation of the storage path and KeyCode, so any
        /// separator must come from GetLocalStoragePath or VALUES.LOG_FILE_PATH. A file or folder
        /// that does not exist is skipped and counts as success.
        /// </summary>
        public bool DeleteItems()
        {
            string storagePath = m_helperMethods.GetLocalStoragePath() + KeyCode;
            try
            {
                // delete log files
                if (File.Exists(m_helperMethods.GetLocalStoragePath() + KeyCode + VALUES.LOG_FILE_PATH))
                {
                    File.Delete(m_helperMethods.GetLocalStoragePath() + KeyCode + VALUES.LOG_FILE_PATH);
                }

                if (Directory.Exists(storagePath))
                {
                    // The recursive delete removes the folder together with all its contents. A
                    // file held open inside it surfaces as an IOException.
                    Directory.Delete(storagePath, true);
                }
            }
            catch (IOException ex)
            {
                // Either handler records the failure and returns false, which stops DeleteExam
                // before any data-store step runs.
                Logger.GetInstance().LogException(ex, "FindFiles", "DeleteFiles");
                string errorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    errorMessage += ex.InnerException.Message;
                }

                CSyncError deleteItemsFailedError = new CSyncError(ErrorCodes.DELETE_EXAM_ITEMS_FAILED, errorMessage, KeyCode);
                m_errors.Add(deleteItemsFailedError);
                return false;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "FindFiles", "DeleteFiles");
                string errorMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    errorMessage += ex.InnerException.Message;
                }

                CSyncError deleteItemsFailedError = new CSyncError(ErrorCodes.DELETE_EXAM_ITEMS_FAILED, errorMessage, KeyCode);
                m_errors.Add(deleteItemsFailedError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the first column of every row returned by GetExamsXml in an ExamsData root. It
        /// then deletes documents for each SessionId found under
        /// SessionLogData/SessionData/SessionLog/Session. With no rows the XML is just the empty
        /// root, no session matches, and the method returns true.
        /// </summary>
        public bool ClearDocumentsForExam(string keycode)
        {
            DataTableReader tableReader = default;
            CSyncError exception = default;
            StringBuilder builder = new StringBuilder("");
            try
            {
                builder.Append("<ExamsData>");
                // A null dataSet makes CreateDataReader throw NullReferenceException, which the
                // handler below records as DOWNLOAD_DOCUMENT_JOB_FAILED.
                m_dataAccess.GetExamsXml(keycode, out DataSet dataSet);
                DataTableReader reader = dataSet.CreateDataReader();
                tableReader = reader;
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Each row's first column is appended as XML text with no separator. For
                        // example, two rows each holding one SessionLogData element give a root
                        // with two such children.
                        builder.Append(reader[0]);
                    }
                }
                builder.Append("</ExamsData>");
                reader.Close();
                tableReader.Dispose();

                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CleanUpJob", "ClearDocumentsForExam");
                exception = new CSyncError(ErrorCodes.DOWNLOAD_DOCUMENT_JOB_FAILED, ex.Message, KeyCode);
                m_errors.Add(exception);
                return false;
            }

            XmlDocument document = new XmlDocument();
            document.LoadXml(builder.ToString());
            var sessionList = document.SelectNodes("ExamsData/SessionLogData/SessionData/SessionLog/Session");
            foreach (XmlElement xmlNode in sessionList)
            {
                try
                {
                    // A Session without a SessionId child makes SelectSingleNode return null and
                    // InnerText throw. The loop then stops, and documents of earlier sessions stay
                    // deleted.
                    var sessionId = xmlNode.SelectSingleNode("SessionId").InnerText;
                    m_dataAccess.DeleteDocumentsByExamSessionId(sessionId);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "CleanUpJob", "ClearDocumentsForExam");
                    exception = new CSyncError(ErrorCodes.UNABLE_TO_OPEN_XML_FILE, ex.Message, KeyCode);
                    m_errors.Add(exception);
                    return false;
                }
            }

            return true;
        }

        private bool DeleteExamItems(string keyCode)
        {
            try
            {
                m_dataAccess.DeleteExamItems(keyCode);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "ManageIndivAssessmentList_SQLite", "DeleteExam");
                return false;
            }
            return true;
        }
    }
}
