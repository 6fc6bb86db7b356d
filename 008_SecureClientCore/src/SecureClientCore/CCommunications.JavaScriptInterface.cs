/*
 * Handles the calls the exam page's JavaScript makes into the client for exam download,
 * administrator and sync-user validation, alias terms, secure file attachments, pre-navigation
 * checks, process killing and language settings. Most handlers return nothing and send their
 * answer back to the page through buildReturnData, tagged with a WebFuncNames function name.
 * GetAliasTermsForDeliverySync and getAliasTermsForDeliveryBase are the ones that return the
 * string instead. The work is handed to collaborators the class holds, mainly m_localExam,
 * m_helper, m_syncController, m_localAdmin and m_aliasingController, and m_connection.IsConnected
 * picks between server and local paths. In most handlers a CCoreException is logged and sent to
 * the page as an error reply, while an XmlException or any other exception is logged as critical
 * and rethrown as a CCoreException with CommunicationsFailure.
 */
using Surpass.Common.CustomEditors;
using Surpass.ExternalAdaptive.ApiSdk;
using SecureClientCore.Attachments;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Model.Html;
using SecureClientCore.Network.Browser;
using SecureClientCore.Network.DriverSwitcher;
using SecureClientCore.Network.Security;
using SecureClientCore.Sync;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using System;
using System.Linq;
using System.Windows.Forms;
using static SecureClientCore.Utility.CHelperMethods;

namespace SecureClientCore
{
    /// <summary>
    /// This class is used to handle the javascript function calls and call back to JavaScript
    /// </summary>
    public partial class CCommunications : CCommunicationsCommon, ICommunications
    {
        #region Variables
        /// <summary>
        /// Subscribers are added to and removed from azn, which onHideDriverSwitchingOverlay raises
        /// with EventArgs.Empty.
        /// </summary>
        public event Action<EventArgs> HideDriverSwitchingOverlay
        {
            add => azn += value;
            remove => azn -= value;
        }
        #endregion

        #region Public Interface for JavaScript
        private void onHideDriverSwitchingOverlay()
        {
            // The null-conditional call makes raising the event a no-op when nothing has
            // subscribed.
            azn?.Invoke(EventArgs.Empty);
        }

        /// <summary>
        /// This method is used by the JavaScript to download the Exam
        /// </summary>
        /// <param name="username">This is the User's ID</param>
        /// <param name="keycode">This is the key code that is used to determine download exam or
        /// connect to server to complete their exam </param>
        /// <param name="token">This is session token which is use to auth call to bootstrap and get delivery package</param>
        /// <param name="hash">This is the exam hash to be compare with the one return from bootstrap</param>
        /// <param name="examInstanceId">This is the examInstanceId which is Exam identification received through login to exam</param>
        /// <param name="examDetails">This contains xml to describe the exam</param>
        /// <param name="clientInfo">Contains an xml to describes local website and machine parameters</param>
        public void DownloadExam(string username, String keycode, string token, string hash, int examInstanceId, String examDetails, String clientInfo)
        {
            // The overlay event is raised before any server or exam work, so subscribers are
            // notified even if a later step throws.
            onHideDriverSwitchingOverlay();
            string result = string.Empty;
            String strResult;

            try
            {

                // if connected to a server we need to get the exam instance status from it.
                if (m_connection.IsConnected)
                {

                    string currentState;
                    // The assessment service is picked by keycode, and the returned status string
                    // is treated as the exam's current state for every check below.
                    var bootStrapResult = m_assessmentServiceResolver.GetByKeycode(keycode).GetExamInstanceStatus(token, examInstanceId, hash);
                    currentState = bootStrapResult;

                    // The status is sent to the page before the availability check, so the page
                    // gets it on every connected path, including states that are not available.
                    buildReturnData(currentState, WebFuncNames.DOWNLOAD_EXAM);

                    // Only a status that begins with the AVAILABLE text leads to exam setup. Any
                    // other status returns after the reply above has been sent.
                    if (currentState.StartsWith(ExamStatus.AVAILABLE))
                    {
                        // If m_localExam rejects the state, the method stops without setting up
                        // the exam. The page has already received the status.
                        if (!m_localExam.ValidExamCurrentState(currentState))
                        {
                            return;
                        }

                        var task = new SetUpExamForResilienceMode(m_localExam.SetUpExam);
                        // With async calls allowed, BeginInvoke starts the setup and returns
                        // without waiting, so failures inside SetUpExam do not reach the catch
                        // blocks below. SetExamLanguage is called only on this branch.
                        if (AllowAsyncCalls)
                        {
                            task.BeginInvoke(username, examDetails, keycode, examInstanceId, currentState, null, null);
                            SetExamLanguage(examDetails);
                        }
                        else
                        {
                            // The synchronous path runs the setup on the calling thread, so its
                            // exceptions are handled by the catch blocks of this method.
                            task.Invoke(username, examDetails, keycode, examInstanceId, currentState);
                        }

                        return;
                    }

                    return;
                }

                // When not connected, the page is told the exam is available straight away, and
                // download progress is reported as zero of zero.
                strResult = m_helper.BuildSuccessfulResult(ExamStatus.AVAILABLE);
                m_localExam.ReportDownloadProgress(0, 0);
                buildReturnData(strResult, WebFuncNames.DOWNLOAD_EXAM);
            }
            catch (System.Xml.XmlException ex)
            {
                // The XmlException catch comes before the CCoreException catch, and the general
                // Exception catch comes last, so a CCoreException is reported to the page rather
                // than rethrown.
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.DOWNLOAD_EXAM, "CCommunications", 254);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.DOWNLOAD_EXAM, "CCommunications", 255);
                // A CCoreException is turned into an error reply carrying its message and error
                // code, and the method ends without rethrowing.
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.DOWNLOAD_EXAM, "CCommunications", 256);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to download the information about the performance of the candidate
        /// </summary>
        /// <param name="examInstanceId">ExamInstanceId</param>
        /// <param name="hash">This is the exam hash to be compare with the one return from bootstrap</param>
        /// <param name="token">This is session token which is use to auth call to bootstrap and get delivery package</param>
        public void GetStyleProfileReportUrl(int examInstanceId, string hash, string token)
        {
            String result = string.Empty;

            try
            {
                // The URL is only fetched inside the try block. Sending it happens after all the
                // catch blocks, so a successful call replies exactly once.
                result = m_localExam.GetStyleProfileReportUrl(token, examInstanceId, hash);
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_STYLE_PROFILE_REPORT_URL, "CCommunications", 257);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_STYLE_PROFILE_REPORT_URL, "CCommunications", 258);
                buildReturnData(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode), WebFuncNames.GET_STYLE_PROFILE_REPORT_URL);
                // The return stops the normal reply below from also being sent after the error
                // reply.
                return;
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_STYLE_PROFILE_REPORT_URL, "CCommunications", 259);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }

            buildReturnData(result, WebFuncNames.GET_STYLE_PROFILE_REPORT_URL);
        }

        /// <summary>
        /// This method is used by the JavaScript to validate a user as an administrator
        /// </summary>
        /// <param name="userName">UserName</param>
        /// <param name="password">Password</param>
        public void ValidateUser(String userName, string password)
        {
            String result = string.Empty;

            try
            {
                // The credentials are stored in fields before branching. ValidateCentralUser is
                // called with no credential arguments.
                m_adminConsoleUserName = userName;
                m_adminConsolePassword = password;

                if (m_connection.IsConnected)
                {
                    // When connected, a successful central check leaves its out value as the
                    // reply. A failed check replaces it with the _1293 text under the
                    // Communications error range.
                    if (!ValidateCentralUser(out result))
                    {
                        result = m_helper.BuildFullReturn(GlobalTexts._1293, (int)ErrorRange.Communications);
                    }
                }
                else
                {
                    if (m_localAdmin.ValidateUser(userName, password))
                    {

                        // A successful local check replies with an empty message and code 0.
                        result = m_helper.BuildFullReturn("", 0);
                    }
                    else
                    {
                        result = m_helper.BuildFullReturn(GlobalTexts._1293, (int)ErrorRange.Communications);
                    }
                }

                buildReturnData(result, WebFuncNames.VALIDATE_USER);
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.VALIDATE_USER, "CCommunications", 260);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.VALIDATE_USER, "CCommunications", 261);
                // Here the error reply is built with BuildNonFatalFullReturn rather than
                // BuildFullReturn.
                BuildReturnDataOnError(m_helper.BuildNonFatalFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.VALIDATE_USER, "CCommunications", 262);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to retrieve the Alias terms for Delivery.
        /// </summary>
        public void GetAliasTermsForDelivery(String languageCode, bool includeExamTerms)
        {
            // Passing true makes the base method send the terms to the page; its returned string
            // is ignored here.
            getAliasTermsForDeliveryBase(languageCode, includeExamTerms, true);
        }

        /// <summary>
        /// Used to get the Alias Terms from Html style sheet (same as GetAlisaTermsForDelivery but returns a value rather than sends.)
        /// </summary>
        public String GetAliasTermsForDeliverySync(String languageCode, bool includeExamTerms)
        {
            try
            {
                // The base method rethrows XmlException and other failures as CCoreException. This
                // catch turns those into a returned error string, while the void variant lets them
                // propagate.
                return getAliasTermsForDeliveryBase(languageCode, includeExamTerms, false);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_ALIAS_TERMS_DELIVERY_SYNC, "CCommunications", 263);
                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to retrieve the Alias terms for Delivery.
        /// </summary>
        private String getAliasTermsForDeliveryBase(String languageCode, bool includeExamTerms, bool buildReturnData)
        {

            try
            {
                string aliasText = "";
                // The function name used for the reply depends on includeExamTerms: _30 when
                // false, _5015 when true.
                string jsonReturn = GlobalTexts._30;

                if (includeExamTerms)
                {
                    jsonReturn = GlobalTexts._5015;
                }

                // Whatever UpdateAliasingFile returns is placed inside a terms array, so a result
                // of {"k":"v"} becomes {"terms": [{"k":"v"}]}.
                string aliasTermsResult = "{\"terms\": [" + m_aliasingController.UpdateAliasingFile(AssessmentDeliveryPath, languageCode, m_localExam.ExamDeliveryStyleName, includeExamTerms, m_localExam.GetContentManifestXmlPath()) + "]}";
                // The buildReturnData parameter hides the method of the same name, hence
                // this.buildReturnData. When sending, the method's own return value is passed
                // back.
                return (buildReturnData) ? this.buildReturnData(aliasTermsResult, jsonReturn) : aliasTermsResult;
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_ALIAS_TERMS_DELIVERY, "CCommunications", 264);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_ALIAS_TERMS_DELIVERY, "CCommunications", 265);
                // The error reply is both sent through BuildReturnDataOnError and returned as the
                // string.
                return BuildReturnDataOnError(m_helper.BuildNonFatalFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_ALIAS_TERMS_DELIVERY, "CCommunications", 266);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to retrieve the client information.
        /// </summary>
        public void GetClientInformationForFlash()
        {

            try
            {
                // The reply is always an empty string under the Flash client-info function name.
                String jsonClientInfo = "";
                buildReturnData(jsonClientInfo, WebFuncNames.GET_CLIENT_INFO_FOR_FLASH);

            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_CLIENT_INFO_FOR_FLASH, "CCommunications", 267);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_CLIENT_INFO_FOR_FLASH, "CCommunications", 268);
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.GET_CLIENT_INFO_FOR_FLASH, "CCommunications", 269);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to create and start attachment process.
        /// </summary>
        public void SecureFileAttach(String fileId, String fileName, String manageUploadId, int reviewModeInt, bool isTool)
        {
            String extention = default(String);
            bool isEndorsedFile = default(bool);
            try
            {
                // Any nonzero reviewModeInt means review mode; 0 means not.
                var isInreviewMode = Convert.ToBoolean(reviewModeInt);

                m_localExam.LoadingTool = isTool;
                m_savedFileTypesArray = fileName.Split('\\');
                extention = m_savedFileTypesArray[m_savedFileTypesArray.Length - 1];
                // The original path joins the folder for fileId with that segment and is later
                // opened read-only for endorsed files.
                m_localExam.SecureFileAttachOrignalPath = m_localExam.GetAttachedFilePath(fileId) + "\\" + extention;
                // A non-empty manageUploadId sets up the attachment under that id. An empty one
                // uses fileId and marks the file as endorsed.
                if (manageUploadId != "")
                {
                    m_localExam.SetupAttachFile(manageUploadId, extention, isInreviewMode);
                }
                else
                {
                    m_localExam.SetupAttachFile(fileId, extention, isInreviewMode);
                    isEndorsedFile = true;
                }

                // The page gets the attach path before any file is opened. Opening is deferred
                // through RunFunctionInAMoment.
                buildReturnData(m_helper.BuildSuccessfulResult(m_localExam.SecureFileAttachPath), WebFuncNames.SECURE_FILE_ATTACH);

                if (isEndorsedFile)
                {
                    RunFunctionInAMoment(AttachmentController.OpenAttachmentReadonly, m_localExam.SecureFileAttachOrignalPath);
                }
                else
                {
                    var filePath = m_localExam.AttachedFilesStorage.GetByFileId(manageUploadId).Path;
                    // In review mode the stored file opens read-only. Otherwise it opens for
                    // editing with SaveSecureFileAttach as the save callback.
                    var action = isInreviewMode ?
                        (RunFunctionInAMoment_handler)(() => AttachmentController.OpenAttachmentReadonly(filePath)) :
                        (() => AttachmentController.OpenAttachment(filePath, m_localExam.SaveSecureFileAttach));

                    RunFunctionInAMoment(action);
                }
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.SECURE_FILE_ATTACH, "CCommunications", 270);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.SECURE_FILE_ATTACH, "CCommunications", 271);
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.SECURE_FILE_ATTACH, "CCommunications", 272);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            finally
            {
                // The finally block clears m_fileDialog whether the attach succeeded, replied with
                // an error, or rethrew.
                m_fileDialog = null;
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to make a pre navigation request.
        /// </summary>
        public void PreNavigateRequest(int timeUp)
        {
            try
            {
                // Any nonzero timeUp counts as time up.
                bool isTimeUp = Convert.ToBoolean(timeUp);
                try
                {
                    // When not locked, a running process gives BuildPreNavigateReturn(true,
                    // isTimeUp). No running process gives (false, true). Locked mode always gives
                    // (true, true).
                    if (!IsLockedMode)
                    {
                        buildReturnData(m_localExam.CheckAnyProcessRunning()
                            ? m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(true, isTimeUp))
                            : m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(false, true)),
                            WebFuncNames.PRE_NAVIGATE_REQUEST);
                    }
                    else
                    {
                        buildReturnData(m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(true, true)),
                            WebFuncNames.PRE_NAVIGATE_REQUEST);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.PRE_NAVIGATE_REQUEST, "CCommunications", 273);
                    // This inner catch takes every exception from building the reply, including
                    // CCoreException and XmlException, and reports it with code 16. The outer
                    // handlers only see what is raised outside this block or by this catch.
                    BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, 16));
                }
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.PRE_NAVIGATE_REQUEST, "CCommunications", 274);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.PRE_NAVIGATE_REQUEST, "CCommunications", 275);
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.PRE_NAVIGATE_REQUEST, "CCommunications", 276);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to kill multiple processes
        /// </summary>
        public void KillAllProcesses(string runProcesses)
        {
            try
            {
                // The ids are comma-separated, for example "12,40". An empty string splits to one
                // empty item, whose parse fails.
                string[] firstArray = runProcesses.Split(',');

                for (int i = 0; i < firstArray.Length; i++)
                {
                    string item = firstArray[i];
                    // int.Parse accepts spaces around a number. A non-numeric item throws, and
                    // that surfaces through the general catch as a CommunicationsFailure.
                    // Processes earlier in the list have already been killed by then.
                    m_localExam.KillProcess(int.Parse(item));
                }
                // The success reply is sent only after every id has been handled.
                buildReturnData(m_helper.BuildSuccessfulResult(GlobalTexts._5019), WebFuncNames.KILL_ALL_PROCESSES);
            }
            catch (System.Xml.XmlException ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.KILL_ALL_PROCESSES, "CCommunications", 277);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.KILL_ALL_PROCESSES, "CCommunications", 278);
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logging.Logger.GetInstance().LogCriticalError(ex.Message, WebFuncNames.KILL_ALL_PROCESSES, "CCommunications", 279);
                throw new CCoreException(ex.InnerException, EErrorCodes.CommunicationsFailure);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to show audio setting
        /// </summary>
        public void ShowAudioSettings()
        {
            this.azi($"");
        }

        /// <summary>
        /// This method is used by the JavaScript to set Language in UI
        /// </summary>
        public void SetLanguageInUi()
        {
            // Nothing is sent while m_language is empty, so SetLanguage must supply a language
            // first.
            if (m_language.Length > 0)
            {
                // With m_language "en" and m_langFixed true, this builds <SetLanguageInUi
                // family="FP100"><preferredLanguage>en</preferredLanguage><isBtLockLanguageWhenLogin>True</isBtLockLanguageWhenLogin></SetLanguageInUi>.
                // Boolean.ToString writes True or False.
                string resStr = "<SetLanguageInUi family=\"FP100\">"
                      + "<preferredLanguage>" + m_language + "</preferredLanguage>"
                      + "<isBtLockLanguageWhenLogin>" + m_langFixed.ToString() + "</isBtLockLanguageWhenLogin>"
                      + "</SetLanguageInUi>";
                // The XML is sent under the DBL_CLICK function name.
                buildReturnData(resStr, WebFuncNames.DBL_CLICK);
            }
        }

        /// <summary>
        /// This method is used by the JavaScript to set the language
        /// </summary>
        public void SetLanguage(string lang, bool langFixed)
        {
            // These values are only stored here. SetLanguageInUi reads them when the page asks.
            m_language = lang;
            m_langFixed = langFixed;
        }

        /// <summary>
        /// Returns complete info objects for current user
        /// </summary>
        /// <param name="methodName">To filter</param>
        public void GetSecureClientInfoObject(String methodName = "GetSecureClientInfoObject")
        {
            try
            {
                // The info object is serialised and wrapped as a success return with code 0.
                string result = m_syncController.GetSecureClientInfoObject().Serialise();

                result = m_helper.BuildFullReturn(result, 0);

                // The reply goes out under methodName, so a caller can pick the function name the
                // page receives. Only CCoreException is caught; other exceptions propagate.
                buildReturnData(result, methodName);
            }

            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_SECURE_CLIENT_INFO_OBJECT, "CCommunications", 282);
                buildReturnData(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode), methodName);
            }
        }

        /// <summary>
        /// Validates user to control who has rights to touch remote secure client settings.
        /// </summary>
        /// <param name="suffix">User's suffix</param>
        /// <param name="userName">User name</param>
        /// <param name="password">passwrod</param>
        public void ValidateSyncUser(String suffix, String userName, string password)
        {
            String result = String.Empty;

            try
            {
                // The sync controller returns an int in which -1 means the check failed. Any other
                // value is treated as success.
                int errorCode = m_syncController.ValidateUser(suffix, userName, password);

                switch (errorCode)
                {
                    case -1:
                    {
                        result = m_helper.BuildFullReturn(GlobalTexts._1293, (int)ErrorRange.Communications);

                        break;
                    }

                    default:
                    {
                        // On success, the returned number sits between the _1438 and _1294 texts
                        // with code 0, so a value of 5 gives _1438 + "5" + _1294.
                        result = m_helper.BuildFullReturn(
                            GlobalTexts._1438 + errorCode + GlobalTexts._1294, 0);

                        break;
                    }
                }
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.VALIDATE_SYNC_USER, "CCommunications", 278);

                // An exception message that contains the _1502 text is sent unchanged. Any other
                // message is wrapped with the exception's error code.
                result = ex.Message.Contains(GlobalTexts._1502)
                    ? ex.Message
                    : m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }

            // The reply is sent after the try block, so both the success and error paths send
            // exactly one reply.
            buildReturnData(result, WebFuncNames.VALIDATE_SYNC_USER);
        }


        /// <summary>
        /// Retreives remote secure client settings by sending a request to server and parsing it.
        /// </summary>
        /// <param name="id">User id</param>
        public void GetCentreSyncInfoFromId(int id)
        {
            try
            {
                var settings = m_syncController.GetCentreSyncInfoFromId(id);

                // When no settings come back, the _6051 text is sent instead, still as a code 0
                // return.
                var result = settings != null ? settings.Serialise() : GlobalTexts._6051;

                result = m_helper.BuildFullReturn(result, 0);

                buildReturnData(result, WebFuncNames.GET_CENTRE_SYNC_INFO_FROM_ID);
            }
            catch (CCoreException ex)
            {
                Logging.Logger.GetInstance().LogException(ex, WebFuncNames.GET_CENTRE_SYNC_INFO_FROM_ID, "CCommunications", 300);
                // A CCoreException becomes an error reply under the same function name. Other
                // exceptions propagate.
                buildReturnData(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode), WebFuncNames.GET_CENTRE_SYNC_INFO_FROM_ID);
            }
        }
        #endregion
    }
}
