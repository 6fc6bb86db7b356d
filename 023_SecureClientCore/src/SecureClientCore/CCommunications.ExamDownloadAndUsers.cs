/*
 * Public entry points that answer front-end requests about exams, users, aliasing terms, file
 * attachments, navigation, processes, language and sync data. Each method works out a result
 * string and passes it to buildReturnData along with a request tag. A live connection sends
 * DownloadExam and ValidateUser to the remote service and central validation, and without one they
 * use the local exam and local admin objects. The methods share several fields: SetLanguage stores
 * m_language and m_langFixed, which SetLanguageInUi reads later, and ValidateUser stores the admin
 * console credentials. Most methods log XmlException and general exceptions as critical and
 * rethrow them as CCoreException, while a CCoreException is logged and turned into error return
 * data.
 */
using System;
using System.Xml;
using SecureClientCore.Logging;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Utility;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// The event uses custom accessors that add and remove handlers on the
        /// m_hideDriverSwitchingOverlay delegate field. RaiseHideDriverSwitchingOverlay invokes
        /// that same field.
        /// </summary>
        public event Action<EventArgs> HideDriverSwitchingOverlay
        {
            add { m_hideDriverSwitchingOverlay += value; }
            remove { m_hideDriverSwitchingOverlay -= value; }
        }

        /// <summary>
        /// Invokes every subscribed handler with EventArgs.Empty. When nothing has subscribed, the
        /// delegate field is null and the call does nothing.
        /// </summary>
        private void RaiseHideDriverSwitchingOverlay()
        {
            if (m_hideDriverSwitchingOverlay != null)
            {
                m_hideDriverSwitchingOverlay(EventArgs.Empty);
            }
        }

        public void DownloadExam(string username, string keycode, string token, string hash, int examInstanceId, string examDetails, string clientInfo)
        {
            // The overlay is hidden before anything else, so it happens on every outcome,
            // including the offline path, early returns and exceptions.
            RaiseHideDriverSwitchingOverlay();
            try
            {
                // The connection state picks the source of the result. Online, the status comes
                // from the service for this keycode. Offline, a fixed success result and a
                // progress report are produced instead.
                if (m_connection.IsConnected)
                {
                    var service = m_assessmentServiceResolver.GetByKeycode(keycode);
                    var currentState = service.GetExamInstanceStatus(token, examInstanceId, hash);
                    // The raw status string is sent back to the caller at once, before the code
                    // decides whether to set up the exam locally.
                    buildReturnData(currentState, qb.fiw(130442));
                    // Local setup happens only when the status starts with this prefix and the
                    // local exam accepts it as a valid state. Any other status ends the call with
                    // the status already returned.
                    if (currentState.StartsWith(qb.fiw(130463)))
                    {
                        if ((!m_localExam.ValidExamCurrentState(currentState) ? 0 : 1) == 0)
                        {
                            return;
                        }
                        // Wrapping SetUpExam in the delegate type allows the same call to run
                        // either asynchronously through BeginInvoke or directly on this thread.
                        var method = new CCommunications.SetUpExamForResilienceMode(m_localExam.SetUpExam);
                        if (AllowAsyncCalls)
                        {
                            method.BeginInvoke(username, examDetails, keycode, examInstanceId, currentState, null, null);
                            // SetScheduleDateTimes runs on this thread right after BeginInvoke, so
                            // it can overlap with the exam setup that is still in progress. It is
                            // called only on this branch.
                            SetScheduleDateTimes(examDetails);
                        }
                        else
                        {
                            method(username, examDetails, keycode, examInstanceId, currentState);
                        }
                        return;
                    }
                    return;
                }
                var buildSuccessfulResult = m_helper.BuildSuccessfulResult(qb.fiw(130409));
                buildReturnData(buildSuccessfulResult, qb.fiw(130442));
                // Offline, the download progress is reported with the same qe.fja value for both
                // arguments.
                m_localExam.ReportDownloadProgress(qe.fja(0), qe.fja(0));
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(130442), qb.fiw(130423), qe.fja(598));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(130442), qb.fiw(130423), qe.fja(599));
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(130442), qb.fiw(130423), qe.fja(600));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        public void GetStyleProfileReportUrl(int examInstanceId, string hash, string token)
        {
            // The URL stays empty unless the local exam call succeeds. The final buildReturnData
            // only runs when no handler has returned or thrown.
            string empty = string.Empty;
            try
            {
                empty = m_localExam.GetStyleProfileReportUrl(token, examInstanceId, hash);
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(130319), qb.fiw(130324), qe.fja(601));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(130319), qb.fiw(130324), qe.fja(602));
                // This error path uses buildReturnData with the same tag as the success path, not
                // BuildReturnDataOnError, and then returns early so the empty URL is never sent.
                buildReturnData(m_helper.BuildFullReturn(ex2.Message, ex2.ErrorCode), qb.fiw(130319));
                return;
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(130319), qb.fiw(130324), qe.fja(603));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
            buildReturnData(empty, qb.fiw(130319));
        }

        public void ValidateUser(string userName, string password)
        {
            try
            {
                // The credentials are stored in fields before validation runs, and they stay there
                // even when validation fails.
                m_adminConsoleUserName = userName;
                m_adminConsolePassword = password;
                if (m_connection.IsConnected)
                {
                    string value;
                    // When central validation succeeds, its out value becomes the reply. When it
                    // fails, the reply is a failure built from a fixed message and the code from
                    // qe.fja(4), the same one the offline branch uses.
                    var text = ValidateCentralUser(out value)
                               ? value
                               : m_helper.BuildFullReturn(qb.fiw(130220), qe.fja(4));
                    buildReturnData(text, qb.fiw(130231));
                    return;
                }
                // Offline, the local admin check decides the result. Success gives an
                // empty-message return with the qe.fja(0) code, and failure gives the same failure
                // return as the online branch.
                string value2 = (((!m_localAdmin.ValidateUser(userName, password)) ? 0 : 1) != 0)
                                                         ? m_helper.BuildFullReturn("", qe.fja(0))
                                                         : m_helper.BuildFullReturn(qb.fiw(130220), qe.fja(4));
                buildReturnData(value2, qb.fiw(130231));
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(130231), qb.fiw(130184), qe.fja(604));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(130231), qb.fiw(130184), qe.fja(605));
                // Here the CCoreException is reported through BuildNonFatalFullReturn, not
                // BuildFullReturn.
                BuildReturnDataOnError(m_helper.BuildNonFatalFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(130231), qb.fiw(130184), qe.fja(606));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        /// <summary>
        /// This method and GetAliasTermsForDeliverySync differ only in the isSync flag, which each
        /// derives from a different qe.fja value. That flag decides whether the aliasing text
        /// itself or a fixed string is sent.
        /// </summary>
        public void GetAliasTermsForDelivery(string languageCode, bool includeExamTerms)
        {
            GetAliasTerms(languageCode, includeExamTerms, qe.fja(0) != 0);
        }

        /// <summary>
        /// GetAliasTerms already converts its own CCoreExceptions into return data. This handler
        /// therefore catches the CCoreExceptions that GetAliasTerms builds from XmlException and
        /// general exceptions, and it returns them as a string instead of letting them propagate.
        /// </summary>
        public string GetAliasTermsForDeliverySync(string languageCode, bool includeExamTerms)
        {
            try
            {
                return GetAliasTerms(languageCode, includeExamTerms, qe.fja(1) != 0);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, qb.fiw(130112), qb.fiw(130085), qe.fja(607));
                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }

        /// <summary>
        /// The aliasing file is updated on every call, and the controller's output is wrapped
        /// between two fixed strings. The result of buildReturnData is returned, so synchronous
        /// callers get the data directly.
        /// </summary>
        private string GetAliasTerms(string languageCode, bool includeExamTerms, bool isSync)
        {
            try
            {
                // The return tag depends on includeExamTerms, so the caller can tell apart replies
                // that include exam terms from those that do not. The logging tags below stay the
                // same either way.
                string text = qb.fiw(131069);
                if (includeExamTerms)
                {
                    text = qb.fiw(131023);
                }
                var value = qb.fiw(131032) + m_aliasingController.UpdateAliasingFile(AssessmentDeliveryPath, languageCode, m_localExam.ExamDeliveryStyleName, includeExamTerms, m_localExam.GetContentManifestXmlPath()) + qb.fiw(131003);

                // When isSync is false, a fixed string is sent instead of the wrapped value, even
                // though the aliasing file has already been updated.
                return buildReturnData(isSync ? value : qb.fiw(130950), text);
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(130943), qb.fiw(130880), qe.fja(608));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(130943), qb.fiw(130880), qe.fja(609));
                return BuildReturnDataOnError(m_helper.BuildNonFatalFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(130943), qb.fiw(130880), qe.fja(610));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        public void GetClientInformationForFlash()
        {
            try
            {
                // The client information sent back is a fixed string, and it is the same on every
                // call.
                var clientInfo = qb.fiw(130840);
                buildReturnData(clientInfo, qb.fiw(130660));
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(130673), qb.fiw(130642), qe.fja(611));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(130673), qb.fiw(130642), qe.fja(612));
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(130673), qb.fiw(130642), qe.fja(613));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        public void SecureFileAttach(string fileId, string fileName, string manageUploadId, int reviewModeInt, bool isTool)
        {
            string text = default;
            bool hasFileAttachChanged = default;
            try
            {
                // Convert.ToBoolean maps any nonzero reviewModeInt to true and 0 to false.
                var reviewMode = Convert.ToBoolean(reviewModeInt);

                m_localExam.LoadingTool = isTool;
                // The file name is split on a single separator character, and only the last
                // segment is kept. A name that contains no separator is kept whole. The split
                // array is stored in m_savedFileTypesArray.
                m_savedFileTypesArray = fileName.Split((char)qe.fja(282));
                text = m_savedFileTypesArray[m_savedFileTypesArray.Length - qe.fja(1)];
                // The original path is the attached-file location for fileId, then a fixed
                // separator string, then the last segment of the file name. It is computed before
                // the branch below, even when manageUploadId is used afterwards.
                m_localExam.SecureFileAttachOrignalPath = m_localExam.GetAttachedFilePath(fileId) + qb.fiw(129514) + text;

                // An empty manageUploadId means setup uses fileId. Otherwise it uses
                // manageUploadId. Each branch sets its own value of hasFileAttachChanged, and that
                // flag later chooses how the file is opened.
                if ((manageUploadId == "" ? 1 : 0) != 0)
                {
                    m_localExam.SetupAttachFile(fileId, text, reviewMode);
                    hasFileAttachChanged = (byte)qe.fja(1) != 0;
                }
                else
                {
                    m_localExam.SetupAttachFile(manageUploadId, text, reviewMode);
                    hasFileAttachChanged = (byte)qe.fja(0) != 0;
                }
                // The attach path is returned before any file is opened. The opening is then
                // deferred through RunFunctionInAMoment with the qe.fja(93) delay.
                buildReturnData(m_helper.BuildSuccessfulResult(m_localExam.SecureFileAttachPath), qb.fiw(129512));
                if (hasFileAttachChanged)
                {
                    // When the flag is set, the original path is opened read-only.
                    CHelperMethods.RunFunctionInAMoment<string>(AttachmentController.OpenAttachmentReadonly, m_localExam.SecureFileAttachOrignalPath, qe.fja(93));
                }
                else
                {
                    // Otherwise the file stored under manageUploadId is looked up, and the lambdas
                    // capture its path. Review mode opens it read-only, and normal mode opens it
                    // read-write.
                    var filePath = m_localExam.AttachedFilesStorage.GetByFileId(manageUploadId).Path;
                    CHelperMethods.RunFunctionInAMoment_handler handler;
                    if (reviewMode)
                    {
                        handler = () =>
                        {
                            AttachmentController.OpenAttachmentForFileInputReadonly(filePath);
                        };
                    }
                    else
                    {
                        handler = () =>
                        {
                            AttachmentController.OpenAttachmentForFileInputReadWrite(filePath);
                        };
                    }
                    CHelperMethods.RunFunctionInAMoment(handler, qe.fja(93));
                }
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(129512), qb.fiw(129529), qe.fja(614));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(129512), qb.fiw(129529), qe.fja(615));
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(129512), qb.fiw(129529), qe.fja(616));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
            finally
            {
                // m_fileDialog is cleared whatever the outcome, including when an exception is
                // rethrown.
                m_fileDialog = null;
            }
        }

        public void PreNavigateRequest(int timeUp)
        {
            try
            {
                // Any nonzero timeUp counts as time up.
                var isTimeUp = Convert.ToBoolean(timeUp);
                try
                {
                    // When the client is not in locked mode, the result depends on whether a
                    // process is running. Only that case passes isTimeUp on to
                    // BuildPreNavigateReturn. In locked mode, and when no process is running, the
                    // same fixed arguments are used.
                    if ((!IsLockedMode ? 0 : 1) == 0)
                    {
                        buildReturnData((!m_localExam.CheckAnyProcessRunning() ? 0 : 1) != 0
                                           ? m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(qe.fja(1) != 0, isTimeUp))
                                           : m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(qe.fja(0) != 0, qe.fja(0) != 0)), qb.fiw(129457));
                    }
                    else
                    {
                        buildReturnData(m_helper.BuildSuccessfulResult(m_localExam.BuildPreNavigateReturn(qe.fja(0) != 0, qe.fja(0) != 0)), qb.fiw(129457));
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(129457), qb.fiw(129436), qe.fja(617));
                    BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, 54));
                }
            }
            catch (XmlException ex2)
            {
                Logger.GetInstance().LogCriticalError(ex2.Message, qb.fiw(129457), qb.fiw(129436), qe.fja(618));
                throw new CCoreException(ex2.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex3)
            {
                Logger.GetInstance().LogException(ex3, qb.fiw(129457), qb.fiw(129436), qe.fja(619));
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex3.Message, ex3.ErrorCode));
            }
            catch (Exception ex4)
            {
                Logger.GetInstance().LogCriticalError(ex4.Message, qb.fiw(129457), qb.fiw(129436), qe.fja(620));
                throw new CCoreException(ex4.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        public void KillAllProcesses(string runProcesses)
        {
            try
            {
                // runProcesses is split on one separator character, and every piece is parsed as
                // an int process id and killed in order. A piece that cannot be parsed, including
                // the single empty piece from an empty string, makes int.Parse throw. Processes
                // earlier in the list have already been killed by then, and the general handler
                // rethrows the failure as CCoreException.
                string[] array = runProcesses.Split((char)qe.fja(172));
                string[] array2 = array;
                for (int i = qe.fja(0); i < array2.Length; i += qe.fja(1))
                {
                    string text = array2[i];
                    string processId = text;
                    m_localExam.KillProcess(int.Parse(processId));
                }
                // The success reply is sent only after every listed process has been killed.
                buildReturnData(m_helper.BuildSuccessfulResult(qb.fiw(129364)), qb.fiw(129312));
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, qb.fiw(129312), qb.fiw(129329), qe.fja(621));
                throw new CCoreException(ex.InnerException, (EErrorCodes)qe.fja(54));
            }
            catch (CCoreException ex2)
            {
                Logger.GetInstance().LogException(ex2, qb.fiw(129312), qb.fiw(129329), qe.fja(622));
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex2.Message, ex2.ErrorCode));
            }
            catch (Exception ex3)
            {
                Logger.GetInstance().LogCriticalError(ex3.Message, qb.fiw(129312), qb.fiw(129329), qe.fja(623));
                throw new CCoreException(ex3.InnerException, (EErrorCodes)qe.fja(54));
            }
        }

        public void ShowAudioSettings()
        {
            // The audio settings control is launched with an empty string argument.
            LaunchAudioSettingsControl("");
        }

        /// <summary>
        /// SetLanguageInUi depends on SetLanguage having stored a language first. When m_language
        /// is no longer than the qe.fja threshold, nothing is sent. Otherwise the language and the
        /// fixed flag are joined into fixed text, and string concatenation renders the bool as True
        /// or False.
        /// </summary>
        public void SetLanguageInUi()
        {
            if (m_language.Length <= qe.fja(0))
            {
                return;
            }
            string value = qb.fiw(129225) + m_language + qb.fiw(129238) + m_langFixed + qb.fiw(129193);
            buildReturnData(value, qb.fiw(129205));
        }

        /// <summary>
        /// SetLanguage only stores the values and sends nothing. SetLanguageInUi pushes them to the
        /// front end later.
        /// </summary>
        public void SetLanguage(string lang, bool langFixed)
        {
            m_language = lang;
            m_langFixed = langFixed;
        }

        /// <summary>
        /// The methodName parameter becomes the return tag in both the success and error replies,
        /// so other callers can reuse this method under another tag.
        /// </summary>
        public void GetSecureClientInfoObject(string methodName = "GetSecureClientInfoObject")
        {
            try
            {
                string value = m_syncController.GetSecureClientInfoObject().Serialise();
                // The serialised info object is wrapped with the qe.fja(0) code. Only
                // CCoreException is handled here, and any other exception propagates unchanged.
                value = m_helper.BuildFullReturn(value, qe.fja(0));
                buildReturnData(value, methodName);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, qb.fiw(129161), qb.fiw(129135), qe.fja(624));
                buildReturnData(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode), methodName);
            }
        }

        public void ValidateSyncUser(string suffix, string userName, string password)
        {
            string text = default;
            try
            {
                int num = m_syncController.ValidateUser(suffix, userName, password);
                // A result of -1 from the sync controller means the user was not validated, and
                // the reply carries a fixed message and the code from qe.fja(625). Any other
                // number is placed between two fixed strings and returned with the qe.fja(0) code.
                if (num == -1)
                {
                    text = m_helper.BuildFullReturn(qb.fiw(129063), qe.fja(625));
                }
                else
                {
                    text = m_helper.BuildFullReturn(qb.fiw(129033) + num + qb.fiw(129054), qe.fja(0));
                }
                buildReturnData(text, qb.fiw(129044));
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, qb.fiw(129044), qb.fiw(130021), qe.fja(626));
                // An exception message that contains the marker string is sent as it is. Any other
                // message is wrapped by BuildFullReturn together with the exception's error code.
                text = (((!ex.Message.Contains(qb.fiw(129981)) ? 0 : 1) == 0) ? m_helper.BuildFullReturn(ex.Message, ex.ErrorCode) : ex.Message);
                buildReturnData(text, qb.fiw(129044));
            }
        }

        public void GetCentreSyncInfoFromId(int id)
        {
            try
            {
                CSyncJobRunnerConfigSync cSyncJobRunnerConfigSync = m_syncController.GetCentreSyncInfoFromId(id);
                // A null config for the id gives a fixed fallback string instead of a serialised
                // object. Either value is then wrapped with the qe.fja(0) code.
                string value2 = (cSyncJobRunnerConfigSync != null) ? cSyncJobRunnerConfigSync.Serialise() : qb.fiw(129928);
                value2 = m_helper.BuildFullReturn(value2, qe.fja(0));
                buildReturnData(value2, qb.fiw(129927));
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, qb.fiw(129927), qb.fiw(129903), qe.fja(627));
                buildReturnData(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode), qb.fiw(129927));
            }
        }
    }
}
