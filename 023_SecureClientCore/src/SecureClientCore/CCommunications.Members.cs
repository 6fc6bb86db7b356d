using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Local.Enums;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore
{
    /// <summary>
    /// The members the other pieces of CCommunications use that none of them declares: the backing fields of the
    /// driver-switch events, the texts of the submit/upload/file-dialog code, and the keycode, submit and log helpers.
    /// </summary>
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        // backing fields of OnSwitchToHTMLDriverEvent, OnSwitchToFlashDriverEvent, OnSwitchToAdminDriverEvent, HideDriverSwitchingOverlay
        private Action<SwitchToHtmlDriverEventArgs> m_onSwitchToHTMLDriverEvent;
        private Action<SwitchToFlashDriverEventArgs> m_onSwitchToFlashDriverEvent;
        private Action<SwitchToAdminDriverEventArgs> m_onSwitchToAdminDriverEvent;
        private Action<EventArgs> m_hideDriverSwitchingOverlay;

        private Thread WaitForDriversThreadHandler;

        /// <summary>
        /// The error code the page is given when the client closes on a keycode suffix it cannot set up.
        /// </summary>
        private const int EXIT_ON_INVALID_SUFFIX_KEYCODE = (int)EErrorCodes.InvalidKeycodePleaseCheckKeycodeWasTypedCorrectlyAndTryAgain;

        /// <summary>
        /// The notification the page (SUP) is sent when a submission ends: its keywords are replaced with what happened
        /// (exit once the page's ajax calls are done, or restart the test) and with the encrypted result.
        /// </summary>
        private readonly string m_ReturnDataBackToSUP =
            "<Notification><Status value=\"" + Constants.C_KEYWORD_WAIT_AJAX_DONE + "\"/><Action value=\"" + Constants.C_KEYWORD_CONTINUE_TO_NEXT
            + "\"/><ReturnInfo value=\"" + Constants.C_KEYWORD_ENCRYPTED_RESULT_DATA + "\"/></Notification>";

        /// <summary>
        /// The function names the keycode and exam state calls hand back with their data.
        /// </summary>
        private static class FunctionNames
        {
            public const string ValidateKeycode = "ValidateKeycode";
            public const string DestroyToken = "DestroyToken";
            public const string ConfirmCandidateDetails = "ConfirmCandidateDetails";
            public const string GetExamScript = "GetExamScript";
            public const string GetExamInstanceStatus = "GetExamInstanceStatus";
            public const string GetExamInstanceStatusFromKeycode = "GetExamInstanceStatusFromKeycode";
        }

        /// <summary>
        /// Texts and values of the submit, upload, file dialog and logging code (CCommunications.SubmitAndAttachHelpers, .SubmitAndAssets).
        /// </summary>
        private static class Constants
        {
            // appSettings key of the audio channel count used when recordings are converted to MP3
            public const string AUDIO_CHANNEL_KEY = "AUDIO_CHANNEL";

            // the secure exit attribute of the assessment introduction's body and its value when the exam asks for it
            public const string C_ATTRIBUTE_EXIT = "secure__exit";
            public const string C_SECURE_EXIT_VALUE = "1";
            // the element telling whether the exam is taken on the candidate's own device (BYOD)
            public const string C_BYOD_PARENT_TAG = "Settings";
            public const string C_BYOD_SETTINGS_TAG = "SecureClientSettings";
            public const string C_BYOD_TAG = "BYOD";
            public const string C_BYOD_ENABLED_VALUE = "1";

            // log texts
            public const string C_COMMON = "CCommunications";
            public const string C_COMMUNICATION_COMP = "CCommunications";
            public const string C_USERNAVANDITEM = "UploadCandidateResponsesAndSyncLogsToCentral";
            public const string C_DELAY_TIMING = "Uploading responses and logs took ";
            public const string C_FOR_CONNECTION = " ms, connected: ";
            public const string C_UPLOAD_DELAY_TIMING = "Uploading responses and logs failed, error code ";
            public const string C_MESSAGE_SEPARATOR = ": ";
            public const string C_SUBMITEXAM = "IssueSubmitExam";
            public const string C_EXIT_TEST = "ExitTest, submission offline: ";
            public const string C_EXIT_TEST_INTERNAL = "ExitTest";
            public const string C_GETSAVEATTACHMENT = "GetSaveAttachment";

            // the function name the secure client information is handed back under when the sync controller changes
            public const string C_COMMUNICATION_PROC = "UpdateCandidateActiveStatus";

            // exam instance states (EExamStates; the server's "completed by the administrator" state has no name there)
            public const int C_EXAM_INSTANCE_STATUS_SUBMITTED = (int)EExamStates.Exam_Submitted;
            public const int C_EXAM_INSTANCE_STATUS_VOIDED = (int)EExamStates.Exam_Voided;
            public const int C_EXAM_INSTANCE_STATUS_ABANDONED = 17;
            public const int C_EXAM_INSTANCE_STATUS_SUBMISSIONPENDING = (int)EExamStates.Exam_Awaiting_Upload;

            // the start of a successful service return, and the word a failed-over server puts in the state it returns
            public const string C_KEYWORD_RETURNRESULT_SUCCESS = "<result errorCode=\"0\">";
            public const string C_FAILOVER_KEY = "failover";

            // keywords of m_ReturnDataBackToSUP and what they are replaced with
            public const string C_KEYWORD_CONTINUE_TO_NEXT = "ContinueToNext";
            public const string C_KEYWORD_RESTART_TEST = "RestartTest";
            public const string C_KEYWORD_WAIT_AJAX_DONE = "WaitAjaxDone";
            public const string C_KEYWORD_ONCE_AJAXDONE_EXIT = "OnceAjaxDoneExit";
            public const string C_KEYWORD_ENCRYPTED_RESULT_DATA = "EncryptedResultData";
            public const string C_KEYWORD_EXIT_TEST = "ExitTest";
            public const string C_KEYWORD_FATAL_ERROR = "fatal";

            // the pieces of a fatal result: RETURN1 + severity + RETURN4 + code + RETURN2_1 + message + RETURN1_1 (RETURN4_1: no code)
            public const string C_BUILD_FULL_RETURN1 = "<result severity=\"";
            public const string C_BUILD_FULL_RETURN4 = "\" errorCode=\"";
            public const string C_BUILD_FULL_RETURN4_1 = "\" errorCode=\"-1\"><return>";
            public const string C_BUILD_FULL_RETURN2_1 = "\"><return>";
            public const string C_BUILD_FULL_RETURN1_1 = "</return></result>";

            // time given to the page's ajax calls before the client exits the test (ms)
            public const int C_WAIT_FOR_AJAX_DONE_PERIOD = 150;

            // document upload: the separator of the supported file types, the file names allowed, and the result's name
            public const char C_UPLOAD_ITEM_COMMA = ',';
            public const string C_PATTERNSFILE = @"^[a-zA-Z0-9_()\-\s\.]+$";
            public const string C_GET_DOCUMENT_STRING = "InforDocumentUploadingCompleted";

            // file dialog filters: "PDF files (*.pdf)|*.pdf" and "Files (*.pdf;*.doc)|*.pdf;*.doc|PDF (*.pdf)|*.pdf|DOC (*.doc)|*.doc"
            public const string C_GETDOCUMENT_FILTER = " files (*.";
            public const string C_GETDOCUMENT_FILTER_1 = ")|*.";
            public const char C_GETDOCUMENT_FILTER_0 = ';';
            public const char C_GETDOCUMENT_FILTER_0_1 = ';';
            public const char C_GETDOCUMENT_FILTER_0_2 = '|';
            public const string C_GETDOCUMENT_FILTER_0_3 = "*.{0}";
            public const string C_GETDOCUMENT_FILTER_0_4 = "{0} (*.{1})|*.{1}";
            public const string C_CONCATSTR = "Files ({0})|{1}";
        }

        public void ShowMinimizeClientWindow()
        {
            SetClientWindowState(FormWindowState.Minimized);
        }

        public void ShowMainScreen()
        {
            SetClientWindowState(FormWindowState.Maximized);
        }

        /// <summary>
        /// Minimises or restores the client's main window (the first form the application opened).
        /// </summary>
        private static void SetClientWindowState(FormWindowState state)
        {
            var mainForm = Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (mainForm == null)
            {
                return;
            }

            Action apply = () =>
            {
                mainForm.WindowState = state;
                if (state != FormWindowState.Minimized)
                {
                    mainForm.Activate();
                }
            };

            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(apply);
            }
            else
            {
                apply();
            }
        }

        /// <summary>
        /// Outside unified mode the server is known from the start: start the connection checks now.
        /// </summary>
        private void InitProcessMonitoring()
        {
            StartRepoSyncThread();
        }

        /// <summary>
        /// Unified mode: a keycode is known when its suffix is the custom client's suffix; the secure assess server
        /// is then looked up from the keycode and the client is pointed at it (DecodeScheduleAndSetConstants).
        /// </summary>
        private bool isKnownKeycode(string keycode)
        {
            if (string.IsNullOrEmpty(keycode) || keycode.Length <= 11)
            {
                return false;
            }

            ConstantsFactory.GetConstants().SERVER_ROOT = m_aKeycodeCmsLookup.GetSecureAssessUrl(keycode);

            return DecodeScheduleAndSetConstants(keycode.Substring(11));
        }

        /// <summary>
        /// Hands the keycode validation response on to the page. With no server response (offline) the exam held
        /// locally answers.
        /// </summary>
        private string AcceptKeycodeCore(string keyCode, string hash, bool preCacheMode, BatteryKeycode currentKeycodeParams, string validateKeycodeReturn)
        {
            if (string.IsNullOrEmpty(validateKeycodeReturn))
            {
                validateKeycodeReturn = m_localExam.SetUpExam(keyCode);
            }

            return buildReturnData(validateKeycodeReturn, FunctionNames.ValidateKeycode);
        }

        /// <summary>
        /// Online, the keycode response gets the manifest of the exam's style profile (when it has one).
        /// </summary>
        private string refreshValidateKeycodeResponseOnline(string validateKeyCodeResponseXml, string keycode, string hash)
        {
            var styleProfileId = m_localExam.SecureAssessStyeProfileId;
            if (styleProfileId <= 0)
            {
                return validateKeyCodeResponseXml;
            }

            try
            {
                var manifest = m_localExam.GetStyleProfileManifestXML(keycode, styleProfileId);
                var response = XDocument.Parse(validateKeyCodeResponseXml);
                response.Root.Add(new XElement("StyleProfileManifest", new XCData(manifest ?? string.Empty)));
                return response.ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "refreshValidateKeycodeResponseOnline");
                return validateKeyCodeResponseXml;
            }
        }

        /// <summary>
        /// A new exam script starts a new exam: its time is not complete and it was not submitted offline.
        /// </summary>
        private void resetProcessExamEnvironmentVars()
        {
            ExamTotalTimeIsComplete = false;
            m_isOfflineAtSubmission = false;
        }

        /// <summary>
        /// After an offline submission: clears the file arguments the exam saved and tells the page the exam was
        /// submitted (offline), as IssueSubmitExam does after an online one.
        /// </summary>
        private void nullProperties(bool submittedOffline)
        {
            m_savedDocId = string.Empty;
            m_savedItemId = string.Empty;
            m_savedExamSessionId = string.Empty;
            m_savedSupportedFileTypes = string.Empty;
            m_savedMaxFileSize = 0;
            m_savedFileTypesArray = null;
            m_savedReturnStringSaveAttachment = null;

            ExitTest(submittedOffline);
        }

        /// <summary>
        /// Runs a log operation under the page-call lock and hands back its acknowledgement (or its error).
        /// </summary>
        private string PerformOperationInTransaction(Action operation)
        {
            string returnString;
            try
            {
                lock (m_flexThreadLocker)
                {
                    operation();
                    returnString = buildReturnData(m_helper.BuildSuccessfulResult("Logged"), "SetCandidateUIEventInLogs");
                }
            }
            catch (XmlException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "PerformOperationInTransaction");
                returnString = m_helper.BuildFullReturn(e.Message, (int)EErrorCodes.ERR_PROCESSING_XML);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "PerformOperationInTransaction");
                returnString = m_helper.BuildFullReturn(e.Message, e.ErrorCode);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "CCommunications", "PerformOperationInTransaction");
                returnString = m_helper.BuildFullReturn(e.Message, (int)EErrorCodes.ERR_UNKNOWN);
                buildReturnDataOnErrorForAdminConsole(returnString);
            }

            return returnString;
        }

        /// <summary>
        /// Logs a UI event the page raised (its XML as the page sent it).
        /// </summary>
        private void buildReturnDataOnInternallyRaisedEvents(string responseArgs)
        {
            m_localExam.SetCandidateInteractionResponseInLogs(responseArgs,
                m_commandLineArgs.IsFlashMode ? EFlashCommunicationTypes.FromFlash : EFlashCommunicationTypes.FromJavascript);
        }

        /// <summary>
        /// Logs a UI event the client raised for an item.
        /// </summary>
        private void LogCandidateUIInteractionActivity(string itemId, string dataXml, EExamLogEventTypeArgs eventType)
        {
            m_localExam.SetCandidateInteractionResponseInLogs(itemId, eventType, dataXml, EFlashCommunicationTypes.FromJavascript);
        }

        /// <summary>
        /// Validates the admin console user with the membership service: its token must carry permissions (as the
        /// sync controller checks). On success the result holds the token.
        /// </summary>
        private bool ValidateCentralUser(out string result)
        {
            result = string.Empty;

            var membershipService = CMembershipWebService.GetInstance();

            var acknowledgement = new XmlDocument();
            acknowledgement.LoadXml(membershipService.ValidateUser(m_adminConsoleUserName, m_adminConsolePassword));
            var token = acknowledgement.SelectSingleNode("/Acknowledgement/Message")?.InnerText;
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            var permissions = new XmlDocument();
            permissions.LoadXml(membershipService.GetAllPermissionsForToken(token));
            if (permissions.SelectSingleNode("/Permissions/PermissionsCount") == null)
            {
                return false;
            }

            result = m_helper.BuildFullReturn(token, 0);
            return true;
        }
    }
}
