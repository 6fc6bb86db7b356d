/*
 * Handles background exam work for the communications class. It rewrites the caller-identity XML
 * when the server BYOD flag and the local BYOD setting disagree, sends analytics when enabled and
 * connected, and uploads status, navigation and responses under a lock. Submission asks the server
 * for the instance status, marks the instance terminated, uploads responses, then submits, and
 * reports the outcome as a notification string through OnReturnData. The document-upload and
 * attachment-save dialogs read fields saved beforehand, such as m_savedSupportedFileTypes,
 * m_savedDocId and m_savedFileTypesArray. It also keeps at most one cached-exam upload thread
 * started from here.
 */
namespace SecureClientCore
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Linq;
    using SecureClient.Common;
    using SecureClientCore.Analytics;
    using SecureClientCore.GhostTicket;
    using SecureClientCore.Local;
    using SecureClientCore.Logging;
    using SecureClientCore.Local.DiskSpace;
    using SecureClientCore.Utility;

    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Takes the caller XML by ref and rewrites it only when the root UID attribute equals the
        /// fixed value checked below; otherwise the string is left as it was. The input must be
        /// well-formed XML whose root carries a UID attribute, because the Attribute result is used
        /// without a null check.
        /// </summary>
        private void checkForBYODMismatch(ref string sCallerId)
        {
            var lstCallerXml = XDocument.Parse(sCallerId);
            string strApproved = null;
            XElement lstCallerXmlRoot = null;
            XAttribute lstCallerXmlChildElementAttribute = null;

            lstCallerXmlRoot = lstCallerXml.Root;
            lstCallerXmlChildElementAttribute = lstCallerXmlRoot.Attribute("UID");
            strApproved = lstCallerXmlChildElementAttribute.Value;

            if (strApproved == "8RW3YYSSMZ")
            {
                // The aSettings and tSettings lookups are chained without checks, so both must
                // exist; only the innermost millard element is tested for null.
                var byodEnforced =
                    lstCallerXmlRoot.Element("aSettings")
                        .Element("tSettings")
                        .Element("millard");
                if (byodEnforced != null)
                {
                    // Only the exact text "1" counts as enforced. Example: server "1" with local
                    // ByodEnabled false puts the BYOD_NOT_ENABLED code into the UID, and server
                    // "0" with local true puts the other code; matching values keep the original
                    // UID.
                    bool byod = byodEnforced.Value == "1";
                    bool byodEnabled = m_commandLineArgs.ByodEnabled;
                    if (byod && !byodEnabled)
                    {
                        strApproved = getErrorCodeString(EErrorCodes.BYOD_NOT_ENABLED);
                    }
                    else if (!byod && byodEnabled)
                    {
                        strApproved = getErrorCodeString(EErrorCodes.BYOD_NOT_ENBALED_ON_SERVER);
                    }
                }

                // When millard is absent or both settings agree, strApproved still holds the
                // original UID, so the value written back is unchanged.
                lstCallerXmlChildElementAttribute.Value = strApproved;

                // DisableFormatting writes the rewritten document back without indentation or line
                // breaks.
                sCallerId = lstCallerXml.ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// Logs the mismatch and returns the enum's integer value as decimal text, which then
        /// replaces the UID.
        /// </summary>
        private string getErrorCodeString(EErrorCodes errorCode)
        {
            SecureClientCore.Logging.Logger.GetInstance().LogError("BYOD Setting error :" + errorCode.ToString(), "SecureClientCommunication", "checkForByodMismatch");

            return (((int)errorCode)).ToString();
        }

        /// <summary>
        /// Returns silently when analytics is disabled by the constant or there is no connection;
        /// any exception from the request is logged and swallowed, so the caller carries on.
        /// </summary>
        private void sendGoogleAnalyticsRequestIfEnabled()
        {
            var enabled = ConstantsFactory.GetConstants().GOOGLE_ANALYTICS_ENABLED;

            if (!enabled)
            {
                return;
            }

            if (!m_connection.IsConnected)
            {
                return;
            }

            try
            {
                AnalyticsRequest.SendRequest();
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogError(e.Message, "UploadExamStatusUserNavigationAndItemResponsesToServerEvent", "sendGoogleAnalyticsRequestIfEnabled");
            }
        }

        /// <summary>
        /// Holding m_flexThreadLockerForUploadResults keeps this upload and log sync from
        /// overlapping with other code that takes the same lock. XmlException and CCoreException
        /// are logged here; any other exception propagates to the caller.
        /// </summary>
        private void UploadExamStatusUserNavigationAndItemResponsesToServerEvent()
        {
            try
            {
                var start = DateTime.Now;

                lock (m_flexThreadLockerForUploadResults)
                {
                    m_serverCommunications.UploadExamStatusUserNavigationAndItemResponsesToServerThread();

                    if (m_localExam.EnableLogging)
                    {
                        // The log sync runs inside the lock and after the upload, and only when
                        // the local exam has logging enabled.
                        m_localExam.SyncSecureClientLogsToCentral();
                    }
                }

                var finish = DateTime.Now;

                var span = finish.Subtract(start);

                // The start time is taken before the lock, so the logged span includes time spent
                // waiting for it.
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("span.Milliseconds" + span.Milliseconds + "  ConnectionIsConnected:" + m_connection.IsConnected, "UploadExamStatusUserNavigationAndItemResponsesToServerEvent", "UploadExamStatusUserNavigationAndItemResponsesToServerEvent");
            }
            catch (XmlException xmlException)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(xmlException.Message, "UploadExamStatusUserNavigationAndItemResponsesToServerEvent", "UploadExamStatusUserNavigationAndItemResponsesToServerEvent");
            }
            catch (CCoreException ccoreException)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("UploadExamStatusUserNavigationAndItemResponsesToServerEvent, errorCode:" + ccoreException.ErrorCode + ", errorMessage: " + ccoreException.Message, "UploadExamStatusUserNavigationAndItemResponsesToServerEvent", "UploadExamStatusUserNavigationAndItemResponsesToServerEvent");
            }
        }

        /// <summary>
        /// Runs the whole submission sequence and reports back through OnReturnData on every path:
        /// a success or offline notification normally, or an error notification with an encrypted
        /// message when an exception is caught.
        /// </summary>
        private void SubmitExamOnThread(string sCandidateToken, string sExamKeycodeHash, int examInstanceIntId)
        {
            var messageWasAclSent = false;
            string returnString = string.Empty;
            string identification;
            try
            {
                // An empty token means the caller gave no identifiers, so the token, instance id
                // and keycode hash are all reloaded from the local exam; a null token does not
                // match this test.
                if (sCandidateToken == string.Empty)
                {
                    sCandidateToken = m_localExam.CandidateToken;
                    examInstanceIntId = m_localExam.ExamInstanceId;
                    sExamKeycodeHash = m_localExam.GetHash(examInstanceIntId.ToString(CultureInfo.InvariantCulture));
                }

                // The reply text is kept for the ignorecandidatetoken check below, and
                // ExamServerState is read straight after this call.
                returnString = m_serverCommunications.SetExamInstanceStatusOnServer();
                // The ready-to-submit and locked-or-closed states skip the whole sequence and
                // raise FAILED_TO_SUBMIT_EXAM, which the first catch turns into an error
                // notification.
                if (m_serverCommunications.ExamServerState != EExamServerState.ExamIsReadyToSubmit && m_serverCommunications.ExamServerState != EExamServerState.ExamIsLockedOrClosedAtServer)
                {
                    // Hashes the instance id text followed by the Terminated status integer; for
                    // example, id 42 and a status value N give the hash of "42N".
                    identification = m_localExam.GetHash(examInstanceIntId.ToString() + (int)EExamStatus.Terminated);
                    // Terminated at the server counts as acknowledged and locked at the server
                    // counts as not acknowledged, with no call made in either case. Any other
                    // state asks the web service to set Terminated, and counts as acknowledged
                    // only if the reply starts with the eSuccess name.
                    if (m_serverCommunications.ExamServerState == EExamServerState.ExamIsTerminatedAtServer)
                    {
                        messageWasAclSent = true;
                    }
                    else if (m_serverCommunications.ExamServerState == EExamServerState.ExamIsLockedAtServer)
                    {
                        messageWasAclSent = false;
                    }
                    else if (m_assessmentServiceWeb.SetExamInstanceStatusForSecureClient(sCandidateToken, examInstanceIntId, (int)EExamStatus.Terminated, identification).StartsWith(ECheckResult.eSuccess.ToString()))
                    {
                        messageWasAclSent = true;
                    }

                    if (messageWasAclSent)
                    {
                        // Case-insensitive substring test on the status reply. When it matches,
                        // the local token is cleared before the upload and read again after a
                        // successful upload, so SubmitExam gets whatever value the local exam then
                        // holds.
                        var ignoreCandidateToken = returnString.ToLower().Contains("ignorecandidatetoken");
                        if (ignoreCandidateToken)
                        {
                            m_localExam.CandidateToken = string.Empty;
                        }

                        returnString = m_serverCommunications.UploadExamUserNavigationAndItemResponsesToServer();

                        // SubmitExam and removal of the audio chunks happen only when the upload
                        // reply starts with eSuccess; otherwise returnString keeps the upload
                        // reply.
                        if (returnString.StartsWith(ECheckResult.eSuccess.ToString()))
                        {
                            if (ignoreCandidateToken)
                            {
                                sCandidateToken = m_localExam.CandidateToken;
                            }

                            returnString = m_serverCommunications.SubmitExam(sCandidateToken, examInstanceIntId, sExamKeycodeHash);
                            m_documentsService.RemoveAudioChunksByKeycode(m_localExam.Keycode);
                        }
                    }

                    // Success needs both the acknowledgement and eSuccess somewhere in the latest
                    // reply, and then the deletion date is set. Every other outcome marks the exam
                    // offline at submission and sends the notification with true.
                    if (returnString.Contains(ECheckResult.eSuccess.ToString()) && messageWasAclSent)
                    {
                        m_localExam.SetDeletionDate();
                        SendMessageToFlashOfSuccessfulSubmission();
                    }
                    else
                    {
                        m_isOfflineAtSubmission = true;
                        SendMessageToFlashOfSuccessfulSubmission(true);
                    }
                }
                else
                {
                    throw new CCoreException(EErrorCodes.FAILED_TO_SUBMIT_EXAM);
                }
            }
            catch (CCoreException ccoreException)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(ccoreException.Message, "SubmitExamOnThread", "SubmitExamOnThread");
                // Builds the error notification by string replacement: ErrorCode is inserted
                // before Message, then the empty Message is filled with encrypted text. For code 5
                // this gives
                // <Notification><ErrorCode>5</ErrorCode><Message>…</Message></Notification>.
                returnString = "<Notification><Message></Message></Notification>";
                returnString = returnString.Replace("<Message>", "<ErrorCode>" + Convert.ToInt32(ccoreException.ErrorCode) + "</ErrorCode><Message>");
                returnString = returnString.Replace("<Message></Message>", "<Message>" + m_standardEncryption.Encrypt("LocalExamErrorCode: " + ccoreException.ErrorCode + " Submit failed: " + ccoreException.Message + " ") + "</Message>");

                OnReturnData(returnString);

                // In HTML resilience mode the local exam is still told that submission completed,
                // passing true, even though it failed.
                if (m_commandLineArgs.IsHtmlResilence)
                {
                    m_localExam.NotifySubmitExamCompleted(true);
                }
            }
            catch (Exception exception)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogCriticalError(exception.Message, "SubmitExamOnThread", "SubmitExamOnThread");
                returnString = "<Notification><Message></Message></Notification>";
                // Exceptions other than CCoreException use the fixed code -2 in the same
                // notification format.
                returnString = returnString.Replace("<Message>", "<ErrorCode>" + -2 + "</ErrorCode><Message>");
                returnString = returnString.Replace("<Message></Message>", "<Message>" + m_standardEncryption.Encrypt("LocalExamErrorCode: " + -2 + " Submit failed: " + exception.Message + " ") + "</Message>");

                OnReturnData(returnString);

                if (m_commandLineArgs.IsHtmlResilence)
                {
                    m_localExam.NotifySubmitExamCompleted(true);
                }
            }
        }

        /// <summary>
        /// Uses the file types, doc id, item id, session id and maximum size saved earlier;
        /// int.Parse throws if the saved ids are not integers. Every path ends in buildReturnData
        /// with the InforDocumentUploadingCompleted tag.
        /// </summary>
        private void continueUploadDoc()
        {
            var strInforDocumentUploadingCompleted = "InforDocumentUploadingCompleted";
            IEnumerable<string> splitExtensions;

            string returnString = "";
            string uploadFileExtension;

            // The pipe-separated list is lowercased before splitting; for example "PDF|docx|pdf"
            // becomes pdf, docx, pdf, which is then reduced to pdf and docx.
            var splitUploadedFileTypes = m_savedSupportedFileTypes.ToLower().Split("|".ToCharArray());

            splitExtensions = splitUploadedFileTypes;

            // We don't want duplicate extensions in the array, but if there are, we remove them here
            splitExtensions = removeDuplicateExtensions(splitExtensions);

            m_openFileDialog = new OpenFileDialog();
            m_openFileDialog.Filter = BuildFileFilter(splitExtensions);

            // ShowDialog blocks the calling thread until the user closes the dialog.
            var dialogResult = m_openFileDialog.ShowDialog();
            // Allows only ASCII letters, digits, underscore, parentheses, hyphen and whitespace,
            // and is checked against SafeFileName, the chosen name without its directory.
            var nameRegexCheck = new Regex(@"^[a-zA-Z0-9_()\-\s]+$");
            if (dialogResult == DialogResult.OK)
            {
                // If the exam time has run out, the chosen file is ignored and the same -1 code as
                // a cancelled dialog is returned.
                if (ExamTotalTimeIsComplete)
                {
                    returnString = m_helper.BuildFullReturn(strInforDocumentUploadingCompleted, -1);
                }
                else
                {
                    // The extension is taken without its dot and lowercased, so it compares
                    // against the lowercased list.
                    uploadFileExtension = Path.GetExtension(m_openFileDialog.FileName).TrimStart('.').ToLower();

                    if (!splitExtensions.Contains(uploadFileExtension))
                    {
                        returnString = m_helper.BuildFullReturn(strInforDocumentUploadingCompleted, Convert.ToInt32(EErrorCodes.FILE_TYPE_EXTENSION_NOT_SUPPORTED));
                    }
                    else if (!nameRegexCheck.IsMatch(m_openFileDialog.SafeFileName))
                    {
                        returnString = m_helper.BuildFullReturn(strInforDocumentUploadingCompleted, Convert.ToInt32(EErrorCodes.INVALID_FILENAME));
                    }
                    else
                    {
                        returnString =
                            m_documentsService.UploadDocument(int.Parse(m_savedDocId), m_savedItemId,
                                int.Parse(m_savedExamSessionId), m_openFileDialog.FileName,
                                m_openFileDialog.SafeFileName, m_savedMaxFileSize);
                    }
                }
            }
            else
            {
                returnString = m_helper.BuildFullReturn(strInforDocumentUploadingCompleted, -1);
            }

            buildReturnData(returnString, strInforDocumentUploadingCompleted);
        }

        /// <summary>
        /// Keeps the first occurrence of each entry in its original order. List.Contains compares
        /// strings case-sensitively, so this relies on the list being lowercased first.
        /// </summary>
        private IEnumerable<string> removeDuplicateExtensions(IEnumerable<string> splitExtensions)
        {
            var duplicateExts = new List<string>();
            foreach (var ext in splitExtensions)
            {
                if (duplicateExts.Contains(ext))
                {
                    continue;
                }

                duplicateExts.Add(ext);
            }

            return duplicateExts;
        }

        /// <summary>
        /// The last entry of m_savedFileTypesArray is the extension and all earlier entries are
        /// joined to form the suggested name. For example notes, -v2, .pdf gives the name notes-v2
        /// and the filter ".PDF   |*.pdf". The array must not be empty.
        /// </summary>
        private void continueSaveAttachment()
        {
            string fileExt;
            m_fileDialog = new SaveFileDialog();

            fileExt = m_savedFileTypesArray[m_savedFileTypesArray.Length - 1];

            var fileType = string.Empty;
            for (var fileTypesIndex = 0; fileTypesIndex < m_savedFileTypesArray.Length - 1; fileTypesIndex++)
            {
                fileType += m_savedFileTypesArray[fileTypesIndex];
            }

            m_fileDialog.FileName = fileType;

            m_fileDialog.Filter = fileExt.ToUpper() + "   |*" + fileExt;

            // A cancelled dialog returns before any copy or launch.
            if (m_fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Overwrites an existing target file. A failed copy is only logged, and the launch
                // below still runs.
                File.Copy(m_savedReturnStringSaveAttachment, m_fileDialog.FileName, true);
            }
            catch (Exception e)
            {
                SecureClientCore.Logging.Logger.GetInstance().LogException(e, "DocumentLink", "continueSaveAttachment");
            }

            // Resolves the program used to open the saved file, based on the configured external
            // video player, and then starts it as a desktop process with that file.
            string externalVideoPlayerPath = m_helper.GetExecutableProgramPathForFile(m_fileDialog.FileName, m_commandLineArgs.ExternalVideoPlayer);

            var newProcessInfo = m_helper.ProcessExecutableAndFilePathForPhotoViewerDll(externalVideoPlayerPath,
                m_fileDialog.FileName);

            m_desktopProcessManager.CreateProcess(newProcessInfo.ExePath, newProcessInfo.Arguments, null);
        }

        /// <summary>
        /// isOnline is passed through to BuildFullReturn and NotifySubmitExamCompleted; the leading
        /// ~ is part of the message text.
        /// </summary>
        private void SendMessageToFlashOfSuccessfulSubmission(bool isOnline = false)
        {
            SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("SendMessageToFlashOfSuccessfulSubmission: " + isOnline, "SecureClientCommunication", "SendMessageToFlashOfSuccessfulSubmission");

            // Blocks the calling thread for 150 ms before sending.
            System.Threading.Thread.Sleep(150); // Give the page time to paint.
            var returnString = "~<Notification><Status value=\"Submitted\"/><ReturnInfo value=\"C~D0\"/></Notification>";

            // Replaces the C~D0 placeholder with C1*D followed by the dSubmitSucceeded integer.
            returnString = returnString.Replace("C~D0", "C1*D" + ((int)EHtmlDialogue.dSubmitSucceeded));
            returnString = returnString.Replace("C~D1", "C1*D" + m_standardEncryption.Encrypt(m_helper.BuildFullReturn("InforSubmitSucceeded", (int)EHtmlDialogue.dSubmitSucceeded, isOnline)));
            OnReturnData(returnString);

            if (m_commandLineArgs.IsHtmlResilence)
            {
                m_localExam.NotifySubmitExamCompleted(isOnline);
            }
        }

        /// <summary>
        /// A new thread is created only when none exists or the previous one has finished, so
        /// repeated calls do not start a second upload while one is alive.
        /// </summary>
        private void CreateAndStartUploadCachedExamsThread()
        {
            if (m_uploadAllCachedSubmittedExamsThread == null || m_uploadAllCachedSubmittedExamsThread.IsAlive == false)
            {
                m_uploadAllCachedSubmittedExamsThread = new Thread(InvokeServerCommunicationTimer);
                m_uploadAllCachedSubmittedExamsThread.Start();
            }
        }

        /// <summary>
        /// Any change reported by the sync controller refreshes the candidate active status through
        /// GetSecureClientInfoObject.
        /// </summary>
        private void SyncControllerOnChanged(object sender, EventArgs e)
        {
            GetSecureClientInfoObject(CustomEvents.UpdatecandidateActiveStatus);
        }
    }
}
