/*
 * Handles the keycode and exam-script stage of the client: validating a keycode, confirming the
 * candidate, loading the exam script and reporting exam instance status. Each public call either
 * returns an XML payload string (the Sync variants) or runs the same private helper and discards
 * its result. Most helpers log, then rethrow XML and unexpected errors as CCoreException with
 * InternalClientError; CCoreException is turned into an error payload by the helper or by its Sync
 * wrapper. Results depend on shared state: the connection's IsConnected flag, m_localExam, cached
 * driver-switch arguments and the one-shot m_isOfflineAtSubmission flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CefSharp;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using SecureClientCore.Properties;
using System.Xml.Linq;
using System.Xml.XPath;
using Res = SecureClientCore.Properties.Resources;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        /// <summary>
        /// Returns the validation response XML, or an error payload built from a CCoreException's
        /// message and code. Style profile ids are read from the response into m_localExam before
        /// it is refreshed online. A non-numeric id attribute makes int.Parse throw a
        /// FormatException, which this catch does not handle, so it reaches the caller.
        /// </summary>
        public string ValidateKeycodeSync(string keycode, string hash, bool isPrecacheMode, CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            string returnString = "";
            try
            {
                string validateKeyCodeResponseXml = string.Empty;

                // A response cached by the switch to the HTML driver is reused once, and only for
                // the same keycode, compared case-insensitively. Setting the flag means a second
                // call for that keycode validates again through AttemptToValidateKeycode.
                if (_switchToHtmlDriverEventArgs != null)
                {
                    if (_switchToHtmlDriverEventArgs.KeyCode.Equals(keycode, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!_switchToHtmlDriverEventArgs.HtmlRequestedValidateKeyCodeResponseXDocument)
                        {
                            validateKeyCodeResponseXml = _switchToHtmlDriverEventArgs.ValidateKeyCodeResponseXDocument.ToString();
                            _switchToHtmlDriverEventArgs.HtmlRequestedValidateKeyCodeResponseXDocument = true;
                        }
                    }
                }

                // Also reached when the cached document's text is empty, so the keycode is always
                // validated when no usable cached response exists.
                if (string.IsNullOrEmpty(validateKeyCodeResponseXml))
                {
                    validateKeyCodeResponseXml = AttemptToValidateKeycode(keycode, hash, isPrecacheMode, currentKeycodeParams);
                }

                var validateKeyCodeResponseXDocument = Surpass.Common.Utility.Xml.XDocument.XDocumentZalnolia.SafeParse(validateKeyCodeResponseXml);
                // "./Exam/@..." is relative to the document node, so it matches only when the root
                // element is Exam. The two paths below read from a root named SecureClient. Any
                // attribute that is absent gives 0.
                var secureStyleProfileIdElement = ((System.Collections.IEnumerable)validateKeyCodeResponseXDocument.XPathEvaluate("./Exam/@SecureStyleProfileId")).Cast<XAttribute>().FirstOrDefault();
                m_localExam.SecureAssessStyeProfileId = (secureStyleProfileIdElement == null) ? 0 : int.Parse(secureStyleProfileIdElement.Value);

                var itemBankStyleProfileIdElement = ((System.Collections.IEnumerable)validateKeyCodeResponseXDocument.XPathEvaluate("/SecureClient/@ItemBankStyleProfileId")).Cast<XAttribute>().FirstOrDefault();
                m_localExam.ItemBankStyleProfileId = (itemBankStyleProfileIdElement == null) ? 0 : int.Parse(itemBankStyleProfileIdElement.Value);

                var itemBankStyeProfileVersionElement = ((System.Collections.IEnumerable)validateKeyCodeResponseXDocument.XPathEvaluate("./SecureClient/@ItemBankStyleProfileVersion")).Cast<XAttribute>().FirstOrDefault();
                m_localExam.ItemBankStyeProfileVersion = (itemBankStyeProfileVersionElement == null) ? 0 : int.Parse(itemBankStyeProfileVersionElement.Value);

                // Online, the response is replaced by a refreshed one; offline, the text validated
                // above is returned unchanged.
                validateKeyCodeResponseXml = refreshValidateKeycodeResponse(keycode, hash, validateKeyCodeResponseXml);

                returnString = validateKeyCodeResponseXml;
            }
            catch (CCoreException ex)
            {
                // Lockout and invalid-keycode errors from AttemptToValidateKeycode arrive here as
                // CCoreException, so the caller gets a payload instead of an exception.
                Logger.GetInstance().LogException(ex, "CCommunications", "ValidateKeycodeSync", 491);
                returnString = m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }

            return returnString;
        }

        /// <summary>
        /// Returns the response unchanged when there is no connection. Otherwise it passes the
        /// response, keycode and hash to the online refresh and returns its result.
        /// </summary>
        private string refreshValidateKeycodeResponse(string keycode, string hash, string validateKeyCodeResponseXml)
        {
            if (m_connection.IsConnected)
            {
                validateKeyCodeResponseXml = refreshValidateKeycodeResponseOnline(validateKeyCodeResponseXml, keycode, hash);
            }

            return validateKeyCodeResponseXml;
        }

        /// <summary>
        /// validate a keycode
        /// </summary>
        /// <param name="keycode">the keycode to validate</param>
        /// <param name="hash">secure client hash</param>
        /// <returns>XML return object</returns>
        private string AttemptToValidateKeycode(
                 string keycode,
                 string hash,
                 bool isPreCacheMode,
                    CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            string result;

            // check is system is in brute force lockout
            // this message needs to not be wrapped in an exception as these have to be caught further up the call stack
            if (BruteForcePrevention.IsLockedOut(Enums.AuthType.Keycode))
            {
                var lockedOutDuration = BruteForcePrevention.LockedOutDuration(Enums.AuthType.Keycode);

                Logging.Errors.GetInstance(Res.DefaultErrorsXml).GetErrorMessage(EErrorCodes.AuthenticationServiceBlocked);

                // The lockout duration fills the placeholder in the InLockoutPleaseWait resource
                // text.
                throw new CCoreException(string.Format(Res.InLockoutPleaseWait, lockedOutDuration), EErrorCodes.AuthenticationServiceBlocked);
            }

            try
            {
                // In unified client mode a keycode must first be known locally. Otherwise every
                // keycode goes straight to AcceptKeycode.
                if (ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
                {
                    if (isKnownKeycode(keycode))
                    {
                        result = AcceptKeycode(keycode, hash, isPreCacheMode, currentKeycodeParams);
                    }
                    else
                    {
                        // An unknown keycode counts as a failed login for brute-force tracking. It
                        // then returns an error payload tagged ValidateKeycode instead of
                        // throwing.
                        BruteForcePrevention.HandleFailedLogin(Enums.AuthType.Keycode);
                        var invalidKeycodeException = new CCoreException(EErrorCodes.InvalidKeycodePleaseCheckKeycodeWasTypedCorrectlyAndTryAgain);
                        result = buildReturnData(m_helper.BuildFullReturn(invalidKeycodeException.Message, invalidKeycodeException.ErrorCode), FunctionNames.ValidateKeycode);
                    }
                }
                else
                {
                    result = AcceptKeycode(keycode, hash, isPreCacheMode, currentKeycodeParams);
                }
            }
            catch (System.Xml.XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "ValidateKeycodeSync", 493);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "ValidateKeycodeSync", 494);
                // Any CCoreException from AcceptKeycode keeps its message but is re-coded as an
                // invalid keycode. ValidateKeycodeSync then turns it into an error payload.
                throw new CCoreException(ex.Message, EErrorCodes.InvalidKeycodePleaseCheckKeycodeWasTypedCorrectlyAndTryAgain);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "ValidateKeycodeSync", 495);
                // The new exception is built from the caught exception's InnerException, not from
                // the caught exception itself.
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            return result;
        }

        public void DestroyToken(string token)
        {
            DestroyTokenSync(token);
        }

        /// <summary>
        /// Builds a fixed success payload with error code 0, tagged DestroyToken.
        /// </summary>
        public string DestroyTokenSync(string token)
        {
            var result = buildReturnData(m_helper.BuildFullReturn(Res.DestroyTokenSuccessful, 0), FunctionNames.DestroyToken);

            return result;
        }

        public void ConfirmCandidateDetails(string token, int examInstanceId, string keycode, string hash)
        {
            confirmCandidateDetailsHelper(token, examInstanceId, keycode, hash);
        }

        /// <summary>
        /// Wraps the helper so that a CCoreException it rethrows (XML or unexpected errors) becomes
        /// a payload with its message and code.
        /// </summary>
        public string ConfirmCandidateDetailsSync(string token, int examInstanceId, string keycode, string hash)
        {
            try
            {
                return confirmCandidateDetailsHelper(token, examInstanceId, keycode, hash);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "ConfirmCandidateDetails", 496);
                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }

        /// <summary>
        /// Online with a non-empty keycode, the server confirms the candidate and the local exam
        /// state is updated from its answer. Offline, the candidate is confirmed locally. Online
        /// with an empty keycode, an empty result is wrapped.
        /// </summary>
        private string confirmCandidateDetailsHelper(string token, int examInstanceId, string keycode, string hash)
        {
            string innerReturn;

            try
            {
                string candidateConfirmResult = "";

                //Communicatte with the server
                if (m_connection.IsConnected)
                {
                    // An empty keycode skips the server call, leaving candidateConfirmResult as
                    // "".
                    if (keycode != "")
                    {
                        candidateConfirmResult = m_assessmentServiceResolver.GetDefault().ConfirmCandidateDetailsForSecureClient(token, examInstanceId, keycode, hash, m_currentClientInformation.ClientInformation, false);

                        //if online connection down
                        if (candidateConfirmResult.StartsWith(Res.TheServerWasNotAbleToConfirmTheCandidateOnlineDueToConnectionError))
                        {
                            return candidateConfirmResult;
                        }

                        // The delivery platform is set before the exam state is updated from the
                        // server reply.
                        m_localExam.SetDeliveryPlatform(keycode);

                        m_localExam.UpdateExamState(candidateConfirmResult);
                    }
                }
                else
                {
                    //Confirm Candidate Offline
                    var localControllerResult = m_localExam.ConfirmCandidateDetailsOffline();
                    // The offline message concatenates the connection-error text, the local result
                    // and the continue-offline text, and is returned with code 0.
                    candidateConfirmResult = m_helper.BuildFullReturn(Res.TheServerWasNotAbleToConfirmTheCandidateOnlineDueToConnectionError
                                    + localControllerResult.ToString()
                                   + Res.AssessmentCanContinueInOfflineMode, 0);
                }

                innerReturn = buildReturnData(candidateConfirmResult, FunctionNames.ConfirmCandidateDetails);
            }
            catch (System.Xml.XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "ConfirmCandidateDetailsSync", 497);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "ConfirmCandidateDetailsSync", 498);
                // A CCoreException becomes an error return value here instead of propagating,
                // unlike the XML and general catches.
                innerReturn = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (System.Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "ConfirmCandidateDetailsSync", 499);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }

            return innerReturn;
        }

        public void GetExamScript(CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            getExamScriptHelper(currentKeycodeParams);
        }

        /// <summary>
        /// Turns a CCoreException rethrown by the helper into a payload with its message and code.
        /// </summary>
        public string GetExamScriptSync(CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            try
            {
                return getExamScriptHelper(currentKeycodeParams);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "GetExamScriptSync", 500);
                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }

        /// <summary>
        /// Loads the exam script, fills its single format placeholder with the lockdown or sickbay
        /// mode text, and resets the exam environment variables. It may start process monitoring,
        /// then returns the wrapped script.
        /// </summary>
        private string getExamScriptHelper(CommandLineArgs.BatteryKeycode currentKeycodeParams)
        {
            string innerReturn;

            try
            {
                string examScript = m_localExam.GetExamScript(currentKeycodeParams);

                // In HTML resilience mode the server communication thread flag is cleared, and the
                // structure XML below is not parsed or stored.
                if (m_commandLineArgs.IsHtmlResilence)
                    m_isServerCommunicationThreadRunning = false;

                // The lock mode is stored on the instance before it chooses the text for the
                // placeholder.
                IsLockedMode = m_localExam.GetSecureClientLockMode();

                if (!m_commandLineArgs.IsHtmlResilence)
                {
                    // The script is parsed before string.Format, so StructureXml holds the
                    // unformatted script. Invalid XML raises an XmlException, which becomes
                    // InternalClientError.
                    var xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(examScript);
                    m_localExam.StructureXml = xmlDoc;
                }

                // string.Format treats the script as a format string. For example, "<Exam
                // Mode=\"{0}\"/>" becomes that element with the LockdownMode text. Any other
                // literal brace in the script makes Format throw a FormatException, handled by the
                // general catch.
                if (IsLockedMode)
                {
                    examScript = string.Format(examScript, Res.LockdownMode);
                }
                else
                {
                    examScript = string.Format(examScript, Res.SickbayMode);
                }

                resetProcessExamEnvironmentVars();

                //Start monitoring process once you get the exam sript... 
                if (ConstantsFactory.GetConstants().FORCE_RUNNING_PROCESSES_CHECK ||
                    m_localExam.IsMonitoredProcessExam)
                {
                    m_processMontoringClass = CProcessMonitoring.GetInstance();

                    //Now that script now check process monitoring!
                    m_processMontoringClass.StartProcessMonitoringThread();
                }

                innerReturn = buildReturnData(examScript, FunctionNames.GetExamScript);
            }
            catch (System.Xml.XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "getExamScriptHelper", 501);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "getExamScriptHelper", 184);
                innerReturn = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "getExamScriptHelper", 502);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }

            return innerReturn;
        }

        /// <summary>
        /// The wrapped status from the private code is passed through getExamInstanceStatusHelper
        /// before being returned. A CCoreException from either becomes an error payload.
        /// </summary>
        public string GetExamInstanceStatusSync()
        {
            try
            {
                var result = getExamInstanceStatusHelper(getExamInstanceStatusPrivateCode());
                return result;
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, "CCommunications", "GetExamInstanceStatusSync", 503);
                return BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }

        }

        public void GetExamInstanceStatus()
        {
            getExamInstanceStatusPrivateCode();
        }

        /// <summary>
        /// Reads the exam state, treating the client as connected for the one read after an offline
        /// submission, then wraps it tagged GetExamInstanceStatus.
        /// </summary>
        private string getExamInstanceStatusPrivateCode()
        {
            string examInstanceStatus;
            string innerReturn;

            try
            {
                // m_isOfflineAtSubmission is a one-shot flag. It is cleared before the read, so
                // later calls use the real connection state again.
                if (m_isOfflineAtSubmission)
                {
                    m_isOfflineAtSubmission = false;

                    examInstanceStatus = m_localExam.GetExamState(true);
                }
                else
                {
                    examInstanceStatus = m_localExam.GetExamState(m_connection.IsConnected);

                }

                innerReturn = buildReturnData(examInstanceStatus, FunctionNames.GetExamInstanceStatus);
            }
            catch (System.Xml.XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatus", 504);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatus", 505);
                innerReturn = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatus", 506);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }

            return innerReturn;
        }

        /// <summary>
        /// moves the ClientID date of the exam state into the settings as the offline authentication date stamp
        /// </summary>
        /// <param name="ExamState">the exam state XML</param>
        /// <returns>the updated exam state XML</returns>
        private static string getExamInstanceStatusHelper(string ExamState)
        {
            string examInstanceStatus;
            System.Xml.Linq.XDocument temporaryDocument;
            try
            {
                // Every "_x005F_x00" sequence is removed from the text before parsing.
                temporaryDocument = System.Xml.Linq.XDocument.Parse(ExamState.Replace(@"_x005F_x00",""));
                // When the root has a ClientID attribute, the attribute is removed and its value
                // is parsed as a date. That date, in the current culture's short format, is
                // appended to Settings as AuthenicatedOfflineDateStamp. Without ClientID the
                // document is only re-serialised.
                if (temporaryDocument.Root.Attribute("ClientID")!=null)
                {
                    var offlineAuthString = temporaryDocument.Root.Attribute("ClientID").Value;
                    temporaryDocument.Root.Attribute("ClientID").Remove();
                    
                    // DateTime.Parse uses the current culture; an unparsable value throws
                    // FormatException. A missing Settings element makes the next line throw
                    // NullReferenceException. Both end in the catch below as InternalClientError.
                    var date = DateTime.Parse(offlineAuthString);
                    temporaryDocument.Root.Element("Settings").Add(new XElement("AuthenicatedOfflineDateStamp",date.ToShortDateString()));
                }

                examInstanceStatus = temporaryDocument.ToString();
            }
            catch(Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "getExamInstanceStatusHelper", 507);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }

            return examInstanceStatus;
        }

        /// <summary>
        /// Chooses the source of the keycode's status and passes it to buildReturnData, tagged
        /// GetExamInstanceStatusFromKeycode. The method itself returns nothing.
        /// </summary>
        public void GetExamInstanceStatusFromKeycode(string keycode, string hash)
        {
            try
            {
                string result = "";
                if (m_connection.IsConnected)
                {
                    // Online, the local copy is used unless the check reports NoLocalData; only
                    // then is the web service asked. Offline, the local copy is always used.
                    if(m_localExam.CheckExamIsAdvOrHasLocalDataWhenOnline(keycode) != EExamLocalDataState.NoLocalData)
                    {
                        result = m_localExam.GetExamInstanceStatusFromLocal(keycode);
                    }
                    else
                    {
                        result = m_assessmentServiceWeb.GetExamInstanceStatusFromKeycode(keycode, hash);
                    }
                }
                else
                {
                    result = m_localExam.GetExamInstanceStatusFromLocal(keycode);
                }
                buildReturnData(result, FunctionNames.GetExamInstanceStatusFromKeycode);
            }
            catch (System.Xml.XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatusFromKeycode", 508);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatusFromKeycode", 509);
                // A CCoreException is logged as critical and passed to BuildReturnDataOnError
                // instead of being rethrown.
                BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CCommunications", "GetExamInstanceStatusFromKeycode", 510);
                throw new CCoreException(ex.InnerException, EErrorCodes.InternalClientError);
            }
        }

    }
}
