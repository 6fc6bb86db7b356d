/*
 * Removes one exam, identified by the job's KeyCode, from local storage and the local database.
 * Run points data access at a suffix cut from KeyCode, then PerformCleanUp deletes the exam's
 * package file and item folder, then its documents, the exam record and finally its item rows,
 * stopping at the first step that fails. Failures are logged and most of them are recorded as
 * CSyncError entries in m_errors rather than thrown, so callers learn of problems through that
 * list or the boolean results.
 */
using Surpass.Common.Utility;
using Surpass.Common.Windows.UnmanagedDlls;
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Web;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    /// <summary>
    /// A job class for deleting exams
    /// </summary>
    public class CCleanUpJob : CJob
    {
        /// <summary>
        /// Assigned only in CleanUpExams, so ClearDocumentsForExam and the later steps rely on Run
        /// having been called first.
        /// </summary>
        private IData m_dataAccess;
        private readonly IHelperMethods m_helperMethods;

        public CCleanUpJob(bool runnable = true) : base()
        {
            m_priority = EJobPriorities.HighestPriority;

            IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();

            m_helperMethods = new CHelperMethods(unmanagedDllFactory);
            m_runnable = runnable;
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            try
            {
                // The boolean from PerformCleanUp is not used here; anything that escapes it lands
                // in the catch below as error code -1 with the exception attached.
                CleanUpExams(dataRef);
            }
            catch (Exception e) {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                CSyncError csSyncError = new CSyncError(-1, e.Message, KeyCode, e);
                m_errors.Add(csSyncError);
            }
        }

        private void CleanUpExams(IData dataRef)
        {
            m_dataAccess = dataRef;

            // KeyCode must have at least 11 characters, or Substring throws and Run records a -1
            // error; for example, a 14-character key code gives its last 3 characters as the
            // suffix, and exactly 11 gives an empty suffix.
            m_dataAccess.ChangeToPointAtSuffix(KeyCode.Substring(11));

            PerformCleanUp();
        }

        /// <summary>
        /// Deletes an exam. Doing so involves the following:
        /// 1. Deleting the exam's item files and folder
        /// 2. Deleting all documents associated with the exam
        /// 3. Deleting the exam
        /// 4. Deleting the exam's items
        /// </summary>
        /// <returns>false if any step failed</returns>
        private bool PerformCleanUp()
        {
            try
            {
                Logger.GetInstance().LogEvent(string.Format("Cleaning up exam {0}", KeyCode), SOURCE, FUNCTION, LOG_LEVEL);

                // Files are removed before any database rows, and each failing step returns at
                // once, so the steps after it are not attempted.
                if (!DeleteItems())
                {
                    return false;
                }

                if (!this.ClearDocumentsForExam(KeyCode))
                {
                    return false;
                }

                // Unlike its neighbours this call returns no result, so any exception from it goes
                // straight to the handlers below and is recorded as error 270.
                m_dataAccess.DeleteExam(KeyCode);

                if (!this.DeleteExamAndInitializeDB(KeyCode)) 
                {
                    return false;
                }
            }
            catch (IOException e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                string message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }
                CSyncError csSyncError = new CSyncError(270, message, KeyCode);
                m_errors.Add(csSyncError);
                return false;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                string message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }
                CSyncError csSyncError = new CSyncError(270, message, KeyCode);
                m_errors.Add(csSyncError);
                return false;
            }

            return true;
        }

        public bool DeleteItems()
        {
            // The path is joined by plain concatenation, so GetLocalStoragePath must already end
            // in a separator; with "C:\store\" and key code "ABC" this gives the folder
            // "C:\store\ABC" and the file "C:\store\ABC.ebip".
            string itemDir = m_helperMethods.GetLocalStoragePath() + KeyCode;
            try
            {
                if (File.Exists(m_helperMethods.GetLocalStoragePath() + KeyCode + ".ebip"))
                    File.Delete(m_helperMethods.GetLocalStoragePath() + KeyCode + ".ebip");

                // The recursive flag deletes the folder together with everything inside it.
                if (Directory.Exists(itemDir))
                    Directory.Delete(itemDir, true);
            }
            catch (IOException e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                string message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }
                CSyncError csSyncError = new CSyncError(270, message, KeyCode);
                m_errors.Add(csSyncError);
                return false;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                string message = e.Message;
                if (e.InnerException != null)
                {
                    message += e.InnerException.Message;
                }
                CSyncError csSyncError = new CSyncError(270, message, KeyCode);
                m_errors.Add(csSyncError);
                return false;
            }
            return true;
        }

        public bool ClearDocumentsForExam(string keycode)
        {
            DataSet ds;
            // The rows come back as fragments, so they are wrapped in one root element to make a
            // single parsable XML document.
            StringBuilder sb = new StringBuilder("<DOCUMENTS>");
            try
            {
                m_dataAccess.GetExamsXml(keycode, out ds);
                using (DataTableReader reader = ds.CreateDataReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The first column of each row is appended as text, with no escaping.
                            sb.Append(reader[0]);
                        }
                    }
                    // The closing tag is added even when there are no rows, giving
                    // "<DOCUMENTS></DOCUMENTS>"; the loop below then finds nothing and the method
                    // returns true.
                    sb.Append("</DOCUMENTS>");

                    reader.Close();
                }
                if (ds != null)
                    ds.Dispose();
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                CSyncError csSyncError = new CSyncError(902, e.Message, KeyCode);
                m_errors.Add(csSyncError);

                return false;
            }
            // Parsing sits outside the try, so malformed XML throws out of this method and
            // PerformCleanUp records it as error 270.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(sb.ToString());

            foreach (XmlElement element in xdoc.SelectNodes("//DOCUMENT"))
            {
                try
                {
                    // A DOCUMENT with no ID child makes SelectSingleNode return null, and the
                    // resulting exception is recorded as error 947; the first such failure leaves
                    // the remaining documents undeleted.
                    string Id = element.SelectSingleNode("ID").InnerText;
                    
                        m_dataAccess.DeleteDocumentsByExamSessionId(Id);
                    
                }
                catch (Exception e)
                {
                    Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                    CSyncError csSyncError = new CSyncError(947, e.Message, KeyCode);
                    m_errors.Add(csSyncError);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears all items in the items table for an exam
        /// </summary>
        /// <param name="keycode">the exam keycode</param>
        /// <returns>false if the deletion failed</returns>
        private bool DeleteExamAndInitializeDB(string keycode)
        {
            try
            {
                // A failure here is logged but adds nothing to m_errors, so PerformCleanUp returns
                // false without a recorded error.
                m_dataAccess.DeleteExamItems(keycode, new string[0]);
                return true;
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogException(e, SOURCE, FUNCTION, LOG_LEVEL);
                return false;
            }
        }

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
    }
}
