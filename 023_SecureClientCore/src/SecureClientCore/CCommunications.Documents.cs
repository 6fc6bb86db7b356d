/*
 * Document operations for exam items: listing, renaming and deleting uploaded documents,
 * downloading files, and preparing an item for delivery. Each operation calls either the documents
 * service or the local exam, then turns the result into return data through buildReturnData. List,
 * rename and delete each have three forms: a void entry point that passes an empty token and
 * discards the result, a Sync form that returns the string, and a private Impl that does the work.
 * Every operation handles errors the same way. XML and unexpected exceptions are logged and
 * rethrown as CCoreException with the corrupted-file code, while a CCoreException becomes error
 * return data. The download path keeps its save dialog in the m_fileDialog field so a helper can
 * read the chosen path, and clears the field afterwards.
 */
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using CefSharp;
using SecureClientCore.Attachments;
using System.Linq;
using System.Globalization;
using SecureClientCore.Utility;
using SecureClientCore.Logging;
using Surpass.Common.Hashing;
using System.Diagnostics;
using Surpass.Common.DesktopManagement;
using Surpass.BusinessLogic.Marking;
using Surpass.Common.Errors;
using SecureClient.Common;
using SecureClientCore.Sync.JobRunner;
using System.Net.Http;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Fire-and-forget form of the list call: the returned string is dropped, so callers rely
        /// on whatever buildReturnData does with the result.
        /// </summary>
        public void GetDocumentListForItem(string itemId, int examSessionId)
        {
            GetDocumentListForItemImpl(string.Empty, itemId, examSessionId);
        }

        /// <summary>
        /// Unlike the rename and delete Sync forms, this one catches the CCoreException that the
        /// Impl throws for XML or unexpected failures. It returns that failure as a BuildFullReturn
        /// string built from the message and error code, so a caller gets a string in every case.
        /// </summary>
        public string GetDocumentListForItemSync(string token, string itemId, int examSessionId)
        {
            string strReturnData;
            try
            {
                strReturnData = GetDocumentListForItemImpl(token, itemId, examSessionId);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, null, MethodInfo.GetCurrentMethod().Name);
                return m_helper.BuildFullReturn(exc.Message, exc.ErrorCode);
            }
            return strReturnData;
        }

        /// <summary>
        /// Times the service call, wraps its status string with buildReturnData, and returns that
        /// wrapped value. The catch order matters: XmlException must precede the general Exception
        /// clause, and CCoreException is caught before Exception so it is converted to return data
        /// instead of being rewrapped.
        /// </summary>
        private string GetDocumentListForItemImpl(string token, string itemId, int examSessionId)
        {
            string error = null;
            string returndata = null;
            try
            {

                DateTime startExecutionTime = DateTime.Now;
                // The service's string result is treated as a status or error payload and is not
                // inspected here; buildReturnData decides how it is reported.
                error = (m_documentsService.GetDocumentListForItem(itemId, examSessionId));

                returndata = buildReturnData(error, null);

                var executiontime = DateTime.Now.Subtract(startExecutionTime);
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for GetSecureExamResults: " + executiontime.Milliseconds + "ms", "csharp", MethodInfo.GetCurrentMethod().Name);
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "GetSecureExamResults");
                // Only the inner exception is carried into the new CCoreException, tagged with the
                // corrupted-file error code.
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "CCommunications", "GetSecureExamResults::");
                // A CCoreException is not rethrown here, so the method still returns normally with
                // the error-shaped data built from the exception's message and code.
                returndata = BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "GetSecureExamResults::");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            return returndata;
        }

        /// <summary>
        /// Void entry point for rename; it supplies an empty token and ignores the string result.
        /// </summary>
        public void RenameDocument(string itemId, int examSessionId, int documentId, string newFileName)
        {
            RenameDocumentImpl(string.Empty, itemId, examSessionId, documentId, newFileName);
        }

        /// <summary>
        /// Returns the Impl result directly with no catch of its own. A CCoreException rethrown by
        /// the Impl for XML or unexpected failures therefore reaches the caller as an exception.
        /// </summary>
        public string RenameDocumentSync(string token, string itemId, int examSessionId, int documentId, string newFileName)
        {
            return RenameDocumentImpl(token, itemId, examSessionId, documentId, newFileName);
        }

        /// <summary>
        /// Same flow as the list Impl: the service rename call, buildReturnData on its status,
        /// timing, and the same three-way exception mapping.
        /// </summary>
        private string RenameDocumentImpl(string token, string itemId, int examSessionId, int documentId, string newFileName)
        {
            string error = null;
            string returndata = null;
            try
            {

                DateTime startExecutionTime = DateTime.Now;

                error = (m_documentsService.RenameDocument(itemId, examSessionId, documentId, newFileName));

                returndata = buildReturnData(error, null);
                buildReturnData(error, null);

                var executiontime = DateTime.Now.Subtract(startExecutionTime);
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for SaveSecureExamResults: " + executiontime.Milliseconds + "ms", "csharp");
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "SaveSecureExamResults");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "CCommunications", "SaveSecureExamResults::");
                returndata = BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "SaveSecureExamResults::");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }

            return returndata;
        }

        /// <summary>
        /// Void entry point for delete; it supplies an empty token and ignores the string result.
        /// </summary>
        public void DeleteUploadedDocument(string itemId, int examSessionId, int documentId)
        {
            DeleteUploadedDocumentImpl(string.Empty, itemId, examSessionId, documentId);
        }

        /// <summary>
        /// Like the rename Sync form, this has no catch, so wrapped CCoreExceptions from the Impl
        /// propagate to the caller.
        /// </summary>
        public string DeleteUploadedDocumentSync(string token, string itemId, int examSessionId, int documentId)
        {
            return DeleteUploadedDocumentImpl(token, itemId, examSessionId, documentId);
        }

        private string DeleteUploadedDocumentImpl(string token, string itemId, int examSessionId, int documentId)
        {
            string error = null;
            string returndata = null;
            try
            {

                DateTime startExecutionTime = DateTime.Now;
                error = (m_documentsService.DeleteUploadedDocument(itemId, examSessionId, documentId));

                returndata = buildReturnData(error, null);

                var executiontime = DateTime.Now.Subtract(startExecutionTime);
                // The millisecond count is formatted with the invariant culture, so the log text
                // does not depend on the machine's locale.
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for GetAttemptDataForApi: " + executiontime.Milliseconds.ToString(CultureInfo.InvariantCulture) + "ms", "csharp");
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "GetAttemptDataForApi");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "csharp", "GetAttemptDataForApi");
                returndata = BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "GetAttemptDataForApi");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }

            return returndata;
        }

        /// <summary>
        /// Fetches the document bytes from the upload service into filedata through the ref
        /// argument. It may then ask the user where to save them and open the saved copy. The
        /// dialog lives in m_fileDialog so OpenAttachmentReadonlyPhotoViewerDll can read its file
        /// name, and the finally block resets the field whichever way the method exits.
        /// </summary>
        public void DownloadFileFormUploadManager(string itemId, int examSessionId, int documentId, string fileName)
        {
            try
            {
                DateTime startExecutionTime = DateTime.Now;
                // Splits the name on every dot. For example, "report.final.pdf" gives
                // ["report","final","pdf"], the extension "pdf" and the base name "report.final".
                // The filter then reads "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*". A name with
                // no dot, such as "notes", gives an empty extension and uses the whole trimmed
                // name as the default file name.
                var filetype = fileName.Split(new char[] { '.' });
                byte[] filedata = null;
                string strError = m_documentsService.GetUploadedDocument(itemId, examSessionId, documentId, ref filedata);

                string filepath;
                if (strError.ToLower().Contains("error"))
                {
                    filepath = filetype.Length > 1 ? filetype[filetype.Length - 1] : string.Empty;
                    string file = (filetype.Length > 1 ? string.Join(".", filetype, 0, filetype.Length - 1) : fileName).Trim();

                    m_fileDialog = new SaveFileDialog()
                    {
                        FileName = file,
                        Filter = string.Format($"{filepath.ToUpper()} files (*.{filepath})|*.{filepath}|All files (*.*)|*.*")
                    };

                    if (m_fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The bytes are written only after the user confirms the dialog, while
                        // m_fileDialog still holds the chosen path.
                        WriteByteArrayToFile(filedata);

                        // In locked mode the saved path is recorded on the local exam, any earlier
                        // process for that path is cleaned up, and the read-only open is scheduled
                        // through RunFunctionInAMoment rather than run inline.
                        if (IsLockedMode)
                        {
                            m_localExam.SecureFileAttachPath = m_fileDialog.FileName;
                            m_localExam.CleanPreviouslyRunningProcess(m_localExam.SecureFileAttachPath);
                            CHelperMethods.RunFunctionInAMoment<string>(AttachmentController.OpenAttachmentReadonly, m_fileDialog.FileName);
                        }
                        else
                        {
                            // Outside locked mode the file is launched through the desktop process
                            // manager. If the helper fails it returns null after logging, and that
                            // null is what BringProcessToFront receives.
                            RunningAttachment ra = OpenAttachmentReadonlyPhotoViewerDll();
                            AttachmentController.BringProcessToFront(ra);
                        }
                    }
                }

                buildReturnData(strError, "csharp");

                var executiontime = DateTime.Now.Subtract(startExecutionTime);
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for GetAttemptDataForApi: " + executiontime.Milliseconds + "ms", "csharp");
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "GetAttemptDataForApi");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "csharp", "GetAttemptDataForApi");
                BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "GetAttemptDataForApi");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            finally
            {
                // Clearing the field here means m_fileDialog is only meaningful during one
                // download call. Helpers that read it must run before this method returns.
                m_fileDialog = null;
            }
        }

        /// <summary>
        /// Resolves the program for the chosen file, passing the external video player setting from
        /// the command line. It then shapes the executable path and arguments for the viewer and
        /// starts a process through the desktop process manager. Any failure is logged and
        /// swallowed, so the caller gets null instead of an exception.
        /// </summary>
        private RunningAttachment OpenAttachmentReadonlyPhotoViewerDll()
        {
            RunningAttachment runningAttachment = null;
            try
            {
                // Reads m_fileDialog.FileName, so this must only be called while
                // DownloadFileFormUploadManager has the dialog set.
                var commandData = m_helper.GetExecutableProgramPathForFile(m_fileDialog.FileName, m_commandLineArgs.ExternalVideoPlayer);
                var executableAndFilePath = m_helper.ProcessExecutableAndFilePathForPhotoViewerDll(commandData, m_fileDialog.FileName);
                IProcess process = m_desktopProcessManager.CreateProcess(executableAndFilePath.ExePath, executableAndFilePath.Arguments, null);
                runningAttachment = new RunningAttachment { FilePath = m_fileDialog.FileName, Process = process };
            }
            catch (Exception err)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogError(err.Message, "csharp", "CCommunications.OpenAttachmentReadonlyPhotoViewerDll()");
            }
            return runningAttachment;
        }

        /// <summary>
        /// Builds the local path of an attached file and reports it as a successful result straight
        /// away. It then schedules GetSaveAttachment to run shortly afterwards. The path and the
        /// split name are kept in fields rather than locals.
        /// </summary>
        public void DownloadAttachedFile(string fileName, string fileId)
        {

            try
            {
                DateTime startExecutionTime = DateTime.Now;

                m_savedFileTypesArray = fileName.Split(new char[] { '.' });
                // The last dot-separated segment is used as the extension. For "essay.docx" and a
                // path P from GetAttachedFilePath, the result is "P.docx". A name with no dot,
                // such as "essay", yields "P.essay" because the only segment is the whole name.
                m_savedReturnStringSaveAttachment = m_localExam.GetAttachedFilePath(fileId) + "." + m_savedFileTypesArray[m_savedFileTypesArray.Length - 1];
                buildReturnData(m_helper.BuildSuccessfulResult(m_savedReturnStringSaveAttachment), "csharp");
                // A failure while scheduling GetSaveAttachment is logged and swallowed here. It
                // does not reach the outer handlers, so the success result already built stays in
                // place.
                try
                {
                    CHelperMethods.RunFunctionInAMoment(GetSaveAttachment);
                }
                catch (Exception exc)
                {
                    SecureClientCore.Logging.Logger.GetInstance().LogException(exc, null, nameof(GetSaveAttachment));
                }

                var executiontime = DateTime.Now.Subtract(startExecutionTime);
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for GetSecureExamData: " + executiontime.Milliseconds + "ms", "csharp");
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "OpenAttachedFile");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "CCommunications", "OpenAttachedFile");
                BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "CCommunications", "OpenAttachedFile");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            finally
            {
                // This method never assigns the dialog itself; it only resets a dialog that may be
                // left over from another call.
                if (m_fileDialog != null)
                    m_fileDialog = null;
            }
        }

        /// <summary>
        /// Asks the local exam to prepare an item, by default with an empty id, version 0, not as a
        /// tool and with file wiping on. The returned status goes to buildReturnData, and
        /// exceptions follow the same mapping as the other operations in this class.
        /// </summary>
        public void PrepareItemForDelivery(string itemId = "", int versionId = 0, bool isTool = false, bool wipeFiles = true)
        {
            string error = null;
            try
            {
                DateTime startExecutionTime = DateTime.Now;

                error = m_localExam.PrepareItem(itemId, versionId, isTool, wipeFiles);

                buildReturnData(error, "csharp");
                var endExecutionTime = DateTime.Now;
                var executionTime = endExecutionTime.Subtract(startExecutionTime);
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Execution time for PrepareItem: " + executionTime.Milliseconds + "ms", "csharp");
            }
            catch (System.Xml.XmlException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "PrepareItem");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
            catch (CCoreException exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(exc, "csharp", "PrepareItem");
                // As in the other void operations, the error return data is built but not
                // returned, since the method has no result.
                BuildReturnDataOnError(m_helper.BuildFullReturn(exc.Message, exc.ErrorCode));
            }
            catch (Exception exc)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exc.Message, "csharp", "PrepareItem");
                throw new CCoreException(exc.InnerException, EErrorCodes.SecureExamFileWasCorrupted);
            }
        }
    }
}
