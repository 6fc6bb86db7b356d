using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SecureClient.Common;
using SecureClientCore.Attachments;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Errors;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        #region User File upload functions in Item renderer

        /// <summary>
        /// Downloads a file form the upload manager and tools.
        /// </summary>
        /// <param name="documentId">The document variables.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="itemId">The item variables.</param>
        /// <param name="examSessionId">The exam sessions variables.</param>
        public void DownloadDiagram(int documentId, string fileName, string itemId, int examSessionId)
        {
            byte[] data = null;
            string returnString;
            string encodedImage;

            string returnStringTitle = "Download Diagram";

            returnString = m_documentsService.GetUploadedDocument(itemId, examSessionId, documentId, ref data);

            if (returnString.StartsWith("<ERR>"))
            {
                encodedImage = Encoding.UTF8.GetString(data);
            }
            else
            {
                encodedImage = "";
            }

            // return the xml
            returnString = string.Format("<s>{0}</s>", encodedImage);

            // send the data back to the browser inside a return envelope
            buildReturnData(returnString, returnStringTitle);
        }
        #endregion

        #region Document Image Files for Items

        /// <summary>
        /// Gets the document list for item.
        /// </summary>
        /// <param name="itemId">The Item in which we need the document or list.</param>
        /// <param name="examSessionId">The Exam Session in which the item exists.</param>
        public void GetDocumentListForItem(string itemId, int examSessionId)
        {
            getDocumentListForItemBase(String.Empty, itemId, examSessionId);
        }

        public string GetDocumentListForItemSync(string token, string itemId, int examSessionId)
        {
            try
            {
                return getDocumentListForItemBase(token, itemId, examSessionId);
            }
            catch (CCoreException cc)
            {
                Logger.GetInstance().LogException(cc, nameof(CCommunications), nameof(GetDocumentListForItemSync), ErrorMessage.SOMETHING_WENT_WRONG.code);
                return m_helper.BuildFullReturn(cc.Message, cc.ErrorCode);
            }
        }

        private string getDocumentListForItemBase(string token, string itemId, int examSessionId)
        {
            string returnString = string.Empty, returnStringTitle = string.Empty;

            try
            {
                // collect the start time
                DateTime methodStartTime = DateTime.Now;

                // get the document list for the item
                returnString = m_documentsService.GetDocumentListForItem(itemId, examSessionId);

                // build return
                returnString = buildReturnData(returnString, returnStringTitle);

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString() + " ms",
                    "GetDocumentListForItem",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "GetDocumentListForItem",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    "GetDocumentListForItem",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                // generate returnString
                returnString = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "GetDocumentListForItem",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }

            return returnString;
        }

        /// <summary>
        /// Renames the document.
        /// </summary>
        /// <param name="itemId">The Item in which we need the document or list.</param>
        /// <param name="examSessionId">The Exam Session in which the item exists.</param>
        /// <param name="documentId">The document variables.</param>
        /// <param name="newFileName">The new file name.</param>
        public void RenameDocument(string itemId, int examSessionId, int documentId, string newFileName)
        {
            renameDocumentBase(String.Empty, itemId, examSessionId, documentId, newFileName);
        }

        public string RenameDocumentSync(string token, string itemId, int examSessionId, int documentId, string newFileName)
        {
            return renameDocumentBase(token, itemId, examSessionId, documentId, newFileName);
        }

        private string renameDocumentBase(string token, string itemId, int examSessionId, int documentId, string newFileName)
        {
            string returnString = string.Empty, returnStringTitle = string.Empty;

            try
            {
                // collect the start time
                DateTime methodStartTime = DateTime.Now;

                // rename the document
                returnString = m_documentsService.RenameDocument(itemId, examSessionId, documentId, newFileName);

                // send the data back to the browser inside a return envelope
                buildReturnData(returnString, returnStringTitle);

                // build return
                returnString = buildReturnData(returnString, returnStringTitle);

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString() + " ms",
                    "RenameDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "RenameDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    "RenameDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                returnString = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "RenameDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }

            return returnString;
        }

        /// <summary>
        /// Deletes the uploaded document.
        /// </summary>
        /// <param name="itemId">The Item in which we need the document or list.</param>
        /// <param name="examSessionId">The Exam Session in which the item exists.</param>
        /// <param name="documentId">The document variables.</param>
        public void DeleteUploadedDocument(string itemId, int examSessionId, int documentId)
        {
            deleteUploadedDocumentBase(String.Empty, itemId, examSessionId, documentId);
        }

        public string DeleteUploadedDocumentSync(string token, string itemId, int examSessionId, int documentId)
        {
            return deleteUploadedDocumentBase(token, itemId, examSessionId, documentId);
        }

        private string deleteUploadedDocumentBase(string token, string itemId, int examSessionId, int documentId)
        {
            string returnString = string.Empty, returnStringTitle = string.Empty;

            try
            {
                // collect the start time
                DateTime methodStartTime = DateTime.Now;

                // delete the uploaded document
                returnString = m_documentsService.DeleteUploadedDocument(itemId, examSessionId, documentId);

                // build return
                returnString = buildReturnData(returnString, returnStringTitle);

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString(CultureInfo.InvariantCulture) + " ms",
                    "DeleteUploadedDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "DeleteUploadedDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    "DeleteUploadedDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                returnString = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    "DeleteUploadedDocument",
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }

            return returnString;
        }

        /// <summary>
        /// Downloads a file form the upload manager.
        /// </summary>
        /// <param name="itemId">The Item in which we need the document or list.</param>
        /// <param name="examSessionId">The Ecam Session in which the item exists.</param>
        /// <param name="documentId">The document variables.</param>
        /// <param name="fileName">The file name.</param>
        public void DownloadFileFormUploadManager(string itemId, int examSessionId, int documentId, string fileName)
        {
            string[] fileNameParts = Array.Empty<string>();
            string returnString;
            byte[] data = null;
            string returnStringTitle = "Download File From Upload Manager";
            DateTime methodStartTime = DateTime.Now;

            try
            {
                fileNameParts = fileName.Split('\\');

                returnString = m_documentsService.GetUploadedDocument(itemId, examSessionId, documentId, ref data);

                if (returnString.ToLower().Contains("<err>"))
                {
                    var fileNameWithExtension = fileNameParts[1];

                    // return info to browser
                    var fileNameWithoutExt = fileNameParts[0].Trim();

                    // show save as dialog always allow the user to pick the filename
                    m_fileDialog = new SaveFileDialog
                    {
                        FileName = fileNameWithoutExt,    // use the original filename as default
                        Filter = string.Format(fileNameWithExtension.ToUpper() + " Files(*." + fileNameWithExtension + ")|*." + fileNameWithExtension)
                    };

                    if (m_fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        SaveDownloadedFileIfNeeded(data);

                        // If we are in lock down mode then open the attachment read only
                        if (IsLockedMode)
                        {
                            // tell the exam screen the file name and path they are about to use
                            m_localExam.SecureFileAttachPath = m_fileDialog.FileName;
                            // Clean up existing attachment process
                            m_localExam.CleanPreviouslyRunningProcess(m_localExam.SecureFileAttachPath);
                            CHelperMethods.RunFunctionInAMoment<string>(AttachmentController.OpenAttachmentReadonly, m_fileDialog.FileName, this.m_helper.m_UriSchemeForTimeStop);
                        }
                        // If we are not in lock down mode then just execute the file.
                        else
                        {
                            // Open upload attachment in unlocked mode
                            RunningAttachment runningAttachment = RunUploadedAttachmentForUnlockedMode();
                            AttachmentController.BringProcessToFront(runningAttachment);
                        }
                    }
                }
                buildReturnData(returnString, returnStringTitle);

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString() + " ms",
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                returnString = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            finally
            {
                // if the file dialog is not null then release it, currently if the user 
                // used the 'show times' button and then selected an item with uploaded files then
                // the file dialog had not been released
                if (m_fileDialog != null)
                {
                    m_fileDialog = null;
                }
            }
        }

        private RunningAttachment RunUploadedAttachmentForUnlockedMode()
        {
            ExecutablePathAndArguments executableAndArgs = null;
            Surpass.Common.DesktopManagement.IProcess newRunningAttachment = null;
            RunningAttachment runningAttachment = null;
            try
            {
                // We need to build a command line command to open the upload/attachment instead of simply running the file in its existing location because it might be an executable rather than a document
                string executableProgramPathForFile = m_helper.GetExecutableProgramPathForFile(m_fileDialog.FileName, m_commandLineArgs.ExternalVideoPlayer);
                executableAndArgs = m_helper.ProcessExecutableAndFilePathForPhotoViewerDll(executableProgramPathForFile, m_fileDialog.FileName);
                newRunningAttachment = m_desktopProcessManager.CreateProcess(executableAndArgs.ExePath, executableAndArgs.Arguments, null);

                runningAttachment = new RunningAttachment
                {
                    FilePath = m_fileDialog.FileName,
                    Process = newRunningAttachment
                };
            }
            catch(Exception ex)
            {
                Logger.GetInstance().LogError(ex.Message, $"Error in {nameof(RunUploadedAttachmentForUnlockedMode)}", "", ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            return runningAttachment;
        }
       
        #endregion

        #region Setup/Item attachments

        /// <summary>
        /// Downloads the attached file.
        /// </summary>
        /// <param name="fileName">Answer attachment file name.</param>
        /// <param name="fileId">The attachment file id.</param>
        public void DownloadAttachedFile(string fileName, string fileId)
        {
            string returnString;
            string returnStringTitle = "Save Attachment";

            try
            {
                // collect the start time
                DateTime methodStartTime = DateTime.Now;

                // split the file name into its parts
                m_savedFileTypesArray = fileName.Split('\\');
                string attachedFileName = m_savedFileTypesArray[m_savedFileTypesArray.Length - 1];

                // build absolute answer attachment path
                returnString = m_localExam.GetAttachedFilePath(fileId) + "\\" + attachedFileName;

                m_savedReturnStringSaveAttachment = returnString;

                // send the data back to the browser inside a return envelope
                buildReturnData(m_helper.BuildSuccessfulResult(returnString), returnStringTitle);

                try
                {
                    // Reason for running the function asynchronously is captured in CR 2509
                    // to not stop thread otherwise the error message would be returned over the original call
                    CHelperMethods.RunFunctionInAMoment(continueSaveAttachment, m_helper.m_UriSchemeForTimeStop);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogException(ex, "Save Attachment", "Open File Dialog", ErrorMessage.SOMETHING_WENT_WRONG.code);
                }

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString() + " ms",
                    "Save Attachment",
                    "Open File Dialog",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    returnStringTitle,
                    "Open File Dialog",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    returnStringTitle,
                    "Open File Dialog",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                returnString = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    returnStringTitle,
                    "Open File Dialog",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            finally
            {
                // if the file dialog is not null then release it, currently if the user 
                // used the 'show times' button and then selected an item with uploaded files then
                // the file dialog had not been released
                if (m_fileDialog != null)
                {
                    m_fileDialog = null;
                }
            }
        }


        #endregion

        #region Item delivery

        /// <summary>
        /// Sets up all the required User Interface stuff, including 
        /// loading an item/tool into the item viewer.  And from the Web it loads the Form.
        /// This can be run multiple times to load more than one item/tool.
        /// </summary>
        /// <param name="itemId">The delivery xml.</param>
        /// <param name="versionId">The version id.</param>
        /// <param name="isTool">Whether the delivery xml is for a tool or not.</param>
        /// <param name="wipeFiles">Whether to wipe any previously delivered item files or not.</param>
        public void PrepareItemForDelivery(string itemId = "", int versionId = 0, bool isTool = false, bool wipeFiles = true)
        {

            string returnString, returnStringTitle = "Prepare Item For Delivery";

            try
            {
                // collect the start time
                DateTime methodStartTime = DateTime.Now;

                // Delivery the item element in the delivery xml and return any error messages
                returnString = m_localExam.PrepareItem(itemId, versionId, isTool, wipeFiles);

                // send the return value back to the browser. Create a return message envelope first
                buildReturnData(returnString, returnStringTitle);

                // log add time taken to build return
                DateTime methodEndTime = DateTime.Now;
                TimeSpan methodDuration = methodEndTime.Subtract(methodStartTime);

                Logger.GetInstance().LogDebugEvent(
                    "TIME TAKEN: " + methodDuration.Milliseconds.ToString() + " ms",
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);
            }
            catch (XmlException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogCriticalError(
                    ex.Message,
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
            catch (CCoreException ex)
            {
                // Log the exception event
                Logger.GetInstance().LogException(
                    ex,
                    returnStringTitle,
                    "Return data generation",
                    ErrorMessage.SOMETHING_WENT_WRONG.code);

                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(
                   ex.Message,
                   returnStringTitle,
                   "Return data generation",
                   ErrorMessage.SOMETHING_WENT_WRONG.code);

                throw new CCoreException(ex.InnerException, EErrorCodes.GeneralClientError);
            }
        }
        #endregion
    }
}
