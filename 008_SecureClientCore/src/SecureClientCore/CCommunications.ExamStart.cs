/*
 * Drives the client's exam start: keycode validation, candidate confirmation, exam script loading
 * and exam status lookup, each reading or updating the shared m_localExam and usually choosing a
 * server or local path from m_connection.IsConnected. Most public members come as a void form and
 * a Sync form that forward to a private base method; the void forms drop the result, while most
 * Sync forms turn a CCoreException into a return string through m_helper.BuildFullReturn. Base
 * methods wrap parse and unexpected failures as CCoreException with SYSTEM_ERROR, and some of them
 * return CCoreException failures as error data through BuildReturnDataOnError instead of
 * rethrowing.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Data.Services.UploadService;
using SecureClientCore.Enums;
using SecureClientCore.Extensions;
using SecureClientCore.Helpers;
using SecureClientCore.InvigilateService.Responses;
using SecureClientCore.Local;
using SecureClientCore.Logging;
using SecureClientCore.ServiceConfiguration;
using SecureClientCore.TypeConverter;
using SecureClientCore.Utility;
using Surpass.Common.HashEncode;

namespace SecureClientCore
{
    public partial class CCommunications : CCommunicationsCommon, ICommunications, IDisposable
    {
        #region ValidateKeycode

        /// <summary>
        /// Takes the validation response from the stored HTML driver switch data, or else from
        /// validateKeycodeBase. It then copies three style profile numbers from that response into
        /// m_localExam and, when connected, appends the style profile. A CCoreException becomes a
        /// return string carrying its message and error code, while any other exception leaves this
        /// method.
        /// </summary>
        public string ValidateKeycodeSync(string keycode, string hash, bool isPrecacheMode,
            BatteryKeycode currentKeycodeParams = null)
        {
            string _return = default;

            try
            {
                // The empty string marks that no stored response was used, which is tested at the
                // IsNullOrEmpty check below.
                var validateKeycodeReturnData = string.Empty;

                //When the html reverts back to C# server, it will already have a validate keycode response already
                //in its session storage.
                if (_switchToHtmlDriverEventArgs != null)
                    if (_switchToHtmlDriverEventArgs.KeyCode.Equals(keycode,
                            StringComparison.
                                CurrentCulture)
                        && !_switchToHtmlDriverEventArgs
                            .HtmlRequestedValidateKeyCodeResponseXDocument)
                    {
                        // The stored response is used only when its keycode matches by
                        // culture-sensitive comparison and its
                        // HtmlRequestedValidateKeyCodeResponseXDocument flag is false.
                        validateKeycodeReturnData = _switchToHtmlDriverEventArgs
                            .ValidateKeyCodeResponseXDocument.ToString();
                        _switchToHtmlDriverEventArgs.HtmlRequestedValidateKeyCodeResponseXDocument
                            = false;
                    }

                if (string.IsNullOrEmpty(validateKeycodeReturnData))
                    validateKeycodeReturnData = validateKeycodeBase(keycode, hash, isPrecacheMode, currentKeycodeParams);

                // The XPath expressions used below are kept in resources and are not visible in
                // this code.
                var validateKeycodeXDocument = Surpass.Common.Utility.Xml.XDocument.XDocumentZalnolia
                                                     .SafeParse(validateKeycodeReturnData);

                var validateKeycodeSecureAssessStyleProfileXElement = validateKeycodeXDocument.XPathSelectElement(
                    ZALNOLIA.Alphaleonis.Resources.ValidateKeycodeSecureAssessStyleProfileXElement);

                // A missing element stores constVal.ONE_NEGATIVE. A present element goes through
                // int.Parse, so non-numeric text throws a FormatException, which the
                // CCoreException catch below does not handle.
                m_localExam.SecureAssessStyeProfileId = validateKeycodeSecureAssessStyleProfileXElement is null
                    ? constVal.ONE_NEGATIVE
                    : int.Parse(validateKeycodeSecureAssessStyleProfileXElement.Value);

                var validateKeycodeItemBankStyleProfileIdXElement = validateKeycodeXDocument.XPathSelectElement(
                    ZALNOLIA.Alphaleonis.Resources.ValidateKeycodeItemBankStyleProfileIdXElement);

                m_localExam.ItemBankStyleProfileId = validateKeycodeItemBankStyleProfileIdXElement is null
                    ? constVal.ONE_NEGATIVE
                    : int.Parse(validateKeycodeItemBankStyleProfileIdXElement.Value);

                var validateKeycodeItemBankStyleProfileVersionXElement = validateKeycodeXDocument.XPathSelectElement(
                    ZALNOLIA.Alphaleonis.Resources.ValidateKeycodeItemBankStyleProfileVersionXElement);

                m_localExam.ItemBankStyeProfileVersion = validateKeycodeItemBankStyleProfileVersionXElement is null
                    ? constVal.ONE_NEGATIVE
                    : int.Parse(validateKeycodeItemBankStyleProfileVersionXElement.Value);

                // When offline, AddStyleProfileToKeycodeResponse returns the response text
                // unchanged.
                validateKeycodeReturnData = AddStyleProfileToKeycodeResponse(keycode, hash,
                    validateKeycodeReturnData);

                _return = validateKeycodeReturnData;
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(ValidateKeycodeSync),
                    ZALNOLIA.Alphaleonis.Resources.ValidateKeycodeSyncExceptionCategory);

                // The caller receives a built return string instead of an exception, for example
                // the lockout error thrown by validateKeycodeBase.
                _return = m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }

            return _return;
        }

        /// <summary>
        /// Appends the style profile only while m_connection reports a connection; otherwise it
        /// passes the response through.
        /// </summary>
        private string AddStyleProfileToKeycodeResponse(string keycode, string hash, string validateKeycodeReturnData)
        {
            if (m_connection.IsConnected)
                validateKeycodeReturnData = appendStyleProfileToValidateKeyCodeResponse(validateKeycodeReturnData,
                    keycode, hash);
            return validateKeycodeReturnData;
        }

        /// <summary>
        /// Checks the keycode lockout before any validation, so a locked-out attempt never reaches
        /// ValidateTheKeycode. In unified client mode a keycode that fails pre-validation is
        /// counted as a failed login and returned as error data rather than thrown.
        /// </summary>
        private string validateKeycodeBase(string keycode, string hash, bool isPrecacheMode,
            BatteryKeycode currentKeycodeParams = null)
        {
            string _return = default;

            if (BruteForcePrevention.IsLockedOut(AuthType.KEYCODE))
            {
                var lockoutDuration = BruteForcePrevention.LockedOutDuration(AuthType.KEYCODE);

                Logging.Errors.GetInstance(nameof(CCommunications))
                    .GetErrorMessage(EErrorCodes.TIME_REMAINING_UNTIL_LOCKOUT_END);

                // Thrown before the try block, so it is not rewrapped by the catches below and
                // keeps the TIME_REMAINING_UNTIL_LOCKOUT_END code up to ValidateKeycodeSync.
                throw new CCoreException(
                        string.Format($"You will not be able to login until {lockoutDuration} second has elapsed",
                            lockoutDuration),
                        EErrorCodes.TIME_REMAINING_UNTIL_LOCKOUT_END
                    );
            }

            try
            {
                if (ConstantsFactory.GetConstants().UNIFIED_CLIENT_MODE)
                {
                    if (unifiedClientKeycodePreValidation(keycode))
                        _return = ValidateTheKeycode(keycode, hash, isPrecacheMode, currentKeycodeParams);
                    else
                    {
                        // The failure is recorded with BruteForcePrevention first, so repeated bad
                        // keycodes count toward the next IsLockedOut check.
                        BruteForcePrevention.HandleFailedLogin(AuthType.KEYCODE);

                        var preValidationException = new CCoreException(EErrorCodes.LOG_FAILED_KEYCODE_NAF_FEATURE);

                        _return = buildReturnData(m_helper.BuildFullReturn(preValidationException.Message,
                            preValidationException.ErrorCode), nameof(unifiedClientKeycodePreValidation));
                    }
                }
                else
                {
                    _return = ValidateTheKeycode(keycode, hash, isPrecacheMode, currentKeycodeParams);
                }
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(validateKeycodeBase),
                    $"XDocument.{nameof(XDocument.Parse)}");

                // XML parse failures reach callers only as SYSTEM_ERROR.
                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(validateKeycodeBase),
                    $"XDocument.{nameof(XDocument.Parse)}");

                // Keeps the original message but replaces the error code, so every CCoreException
                // raised during validation surfaces as LOG_FAILED_KEYCODE_NAF_FEATURE.
                throw new CCoreException(ex.Message,
                    EErrorCodes.LOG_FAILED_KEYCODE_NAF_FEATURE);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(validateKeycodeBase),
                    $"XDocument.{nameof(XDocument.Parse)}");

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }

            return _return;
        }

        #endregion

        #region DestroyToken

        /// <summary>
        /// Runs the same work as DestroyTokenSync and discards the returned string.
        /// </summary>
        public void DestroyToken(string token)
        {
            destroyTokenBase(token);
        }

        public string DestroyTokenSync(string token)
        {
            return destroyTokenBase(token);
        }

        private string destroyTokenBase(string token)
        {
            // Builds a fixed return from the ErrorReport resource with the DEFAULT client error
            // code, wrapped by buildReturnData under the DestroyTokenBase action name.
            var returnData =
                buildReturnData(m_helper.BuildFullReturn(Compatibility.Alphaleonis.Resources.ErrorReport,
                    EClientErrorCode.DEFAULT), Compatibility.Alphaleonis.Resources.DestroyTokenBaseActionName);

            return returnData;
        }
        #endregion
        #region ConfirmCandidateDetails

        /// <summary>
        /// Has no catch, so any exception raised by confirmCandidateDetailsBase reaches the caller.
        /// </summary>
        public void ConfirmCandidateDetails(string token, int examInstanceId, string keycode, string hash)
        {
            confirmCandidateDetailsBase(token, examInstanceId, keycode, hash);
        }

        /// <summary>
        /// Only a CCoreException is turned into a return string here. confirmCandidateDetailsBase
        /// already returns its own CCoreException failures as data, so this catch sees the
        /// SYSTEM_ERROR exceptions that it rethrows.
        /// </summary>
        public string ConfirmCandidateDetailsSync(string token, int examInstanceId, string keycode, string hash)
        {
            try
            {
                return confirmCandidateDetailsBase(token, examInstanceId, keycode, hash);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(ConfirmCandidateDetailsSync),
                    nameof(ConfirmCandidateDetails));

                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }



        /// <summary>
        /// Both public callers pass token, examInstanceId, keycode and hash in that order, so here
        /// the parameter named keycode holds the token and deliveryPlatform holds the keycode.
        /// </summary>
        private string confirmCandidateDetailsBase(string keycode, int examInstanceId, string deliveryPlatform, string hash)
        {
            try
            {
                string confirmCandidateDetailsReturnData = "";

                // The server path needs both a connection and a non-empty first argument;
                // otherwise the candidate is confirmed offline against local data.
                if (m_connection.IsConnected && keycode != "")
                {
                    //Confirming Candidate info i.e. just revalidating
                    confirmCandidateDetailsReturnData = m_assessmentServiceResolver.GetDefault()
                        .ConfirmCandidateDetailsForSecureClient(
                            keycode, examInstanceId, deliveryPlatform, hash, m_currentClientInformation, true);

                    // A response starting with the SOAP begin element tag leaves local state
                    // untouched. Any other response sets the delivery platform and then updates
                    // the exam state from the response text.
                    if (!confirmCandidateDetailsReturnData.StartsWith(
                            Compatibility.Alphaleonis.Resources.SoapBeginElementStartTag))
                    {
                        m_localExam.SetDeliveryPlatform(deliveryPlatform);
                        m_localExam.UpdateExamState(confirmCandidateDetailsReturnData);
                    }
                }
                else
                {
                    //set the candidate ID as temporary
                    var confirmCandidateDetailsCandiateInstance = m_localExam.ConfirmCandidateDetailsOffline();

                    // The offline return joins the OfflineCan resource, the candidate instance
                    // value from ConfirmCandidateDetailsOffline and the TempLocalDeliverMethod
                    // resource, with the DEFAULT client error code.
                    confirmCandidateDetailsReturnData = m_helper.BuildFullReturn(
                        Compatibility.Alphaleonis.Resources.OfflineCan + confirmCandidateDetailsCandiateInstance +
                        Compatibility.Alphaleonis.Resources.TempLocalDeliverMethod, EClientErrorCode.DEFAULT);
                }

                // Server and offline results both go through buildReturnData, so callers receive
                // the same wrapped shape either way.
                var confirmCandidateDetailsReturn = buildReturnData(confirmCandidateDetailsReturnData,
                    nameof(confirmCandidateDetailsBase));

                return confirmCandidateDetailsReturn;
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError
                (
                    ex.Message,
                    nameof(confirmCandidateDetailsBase),
                    Compatibility.Alphaleonis.Resources.XDocumentLoadXMLActionName
                );

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException
                (
                    ex,
                    nameof(confirmCandidateDetailsBase),
                    Compatibility.Alphaleonis.Resources.XDocumentLoadXMLActionName
                );

                // Returned rather than rethrown, so a CCoreException from the service or local
                // exam reaches the caller as error data.
                var confirmCandidateDetailsReturn = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message,
                    ex.ErrorCode));

                return confirmCandidateDetailsReturn;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError
                (
                    ex.Message,
                    nameof(confirmCandidateDetailsBase),
                    Compatibility.Alphaleonis.Resources.XDocumentLoadXMLActionName
                );

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
        }

        #endregion

        #region getExamScript

        /// <summary>
        /// Drops the script; any exception from getExamScriptBase propagates to the caller.
        /// </summary>
        public void GetExamScript(BatteryKeycode currentKeycodeParams)
        {
            getExamScriptBase(currentKeycodeParams);
        }

        public string GetExamScriptSync(BatteryKeycode currentKeycodeParams)
        {
            try
            {
                return getExamScriptBase(currentKeycodeParams);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(GetExamScriptSync), nameof(GetExamScript));

                return m_helper.BuildFullReturn(ex.Message, ex.ErrorCode);
            }
        }

        /// <summary>
        /// Loads the exam script from m_localExam, records the lock mode and sets
        /// m_isServerCommunicationThreadRunning to false. In HTML resilience mode it keeps the
        /// script as StructureXml; otherwise it fills a format placeholder. It then starts the
        /// cached exam upload thread, starts process monitoring when required, and wraps the script
        /// text.
        /// </summary>
        private string getExamScriptBase(BatteryKeycode currentKeycodeParams)
        {
            string _return;

            try
            {
                var examScriptReturnData = m_localExam.GetExamScript(currentKeycodeParams);

                // IsLockedMode must be set here, because the non-resilience branch below picks its
                // format value from it.
                IsLockedMode = m_localExam.GetSecureClientLockMode();

                m_isServerCommunicationThreadRunning = false;

                if (m_commandLineArgs.IsHtmlResilence)
                {
                    var examScriptXml = new XmlDocument();

                    // A malformed script throws XmlException, which leaves this method as a
                    // SYSTEM_ERROR CCoreException.
                    examScriptXml.LoadXml(examScriptReturnData);

                    m_localExam.StructureXml = examScriptXml;
                }
                else
                {
                    // string.Format fills the script's {0} placeholder with the pause-login
                    // resource when locked, or with the instance-status resource when not. Any
                    // other brace text in the script that is not a valid format item throws
                    // FormatException, which is rethrown as SYSTEM_ERROR.
                    if (IsLockedMode)
                        examScriptReturnData = string.Format(examScriptReturnData,
                            Compatibility.Alphaleonis.Resources.GetExamScriptPauseLogin);
                    else
                        examScriptReturnData = string.Format(examScriptReturnData,
                            Compatibility.Alphaleonis.Resources.GetExamScriptAssessInstanceStatus);
                }

                //Do not need to await this as it will run under another background thread
                CreateAndStartUploadCachedExamsThread();

                // Monitoring starts when the FORCE_RUNNING_PROCESSES_CHECK constant is set or the
                // loaded exam is marked as process-monitored. The instance from
                // CProcessMonitoring.GetInstance is kept in m_processMontoringClass.
                if (ConstantsFactory.GetConstants().FORCE_RUNNING_PROCESSES_CHECK ||
                    m_localExam.IsMonitoredProcessExam)
                {
                    m_processMontoringClass = CProcessMonitoring.GetInstance();

                    m_processMontoringClass.StartProcessMonitoringThread();
                }

                _return = buildReturnData(examScriptReturnData, nameof(getExamScriptBase));
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(getExamScriptBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, nameof(getExamScriptBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                // A CCoreException is returned as error data instead of propagating.
                _return = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(getExamScriptBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }

            return _return;
        }

        #endregion

        #region getExamInstanceStatus

        /// <summary>
        /// Gets the exam state and then moves its system time attribute for the HTML flow. A
        /// CCoreException from either step becomes error return data.
        /// </summary>
        public string GetExamInstanceStatusSync()
        {
            try
            {
                return moveTheSystemTimeAttributeForHTML(getExamInstanceStatusBase());
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogException(ex, Compatibility.Alphaleonis.Resources.RemovedSystemTimeAttributeForHTML,
                    Compatibility.Alphaleonis.Resources.GetExamInstanceStatusName);

                return BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message,
                    ex.ErrorCode));
            }
        }

        /// <summary>
        /// Gets the status and discards it, leaving the system time attribute where it is.
        /// </summary>
        public void GetExamInstanceStatus()
        {
            getExamInstanceStatusBase();
        }

        /// <summary>
        /// Uses the offline-at-submission flag to call GetExamState(true); otherwise it passes the
        /// current connection state.
        /// </summary>
        private string getExamInstanceStatusBase()
        {
            string getExamInstanceStatusData = default;
            string _return;

            try
            {
                if (m_isOfflineAtSubmission)
                {
                    // Passes true whatever the present connection state is.
                    var getDataIfOffline = m_localExam.GetExamState(true);

                    m_isOfflineAtSubmission = true;

                    getExamInstanceStatusData = getDataIfOffline;
                }
                else
                {
                    getExamInstanceStatusData = m_localExam.GetExamState(m_connection.IsConnected);
                }

                _return = buildReturnData(getExamInstanceStatusData,
                    "m_localExam.GetExamState(m_connection.IsConnected)");
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(getExamInstanceStatusBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
            catch (CCoreException ex)
            {
                // Logged as a critical error and returned as error data rather than rethrown.
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(getExamInstanceStatusBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                _return = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message,
                    ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(getExamInstanceStatusBase),
                    Compatibility.Alphaleonis.Resources.LoadXml);

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }

            return _return;
        }


        /// <summary>
        /// this methid need to remove the second attribute in the XML 
        /// and also need to move the time to a different tag 
        /// </summary>
        /// <param name="xmlString">XML from local exam</param>
        /// <returns></returns>
        private static string moveTheSystemTimeAttributeForHTML(string xmlString)
        {
            string time=default;

            try
            {
                // Malformed input throws XmlException, which is caught by the general catch below
                // and rethrown as SYSTEM_ERROR.
                var xmlXDoc = XDocument.Parse(xmlString);
                var xml = xmlXDoc;

                var sysTimeAttribute = xml.Root
                    .Attribute(Compatibility.Alphaleonis.Resources.SystemTimeLowerCamel);

                //check if the attribute exist as stand  alone release doesnt have the attribute currently 
                if (sysTimeAttribute != null)
                {
                    // The value goes through DateTime.Parse and ToShortDateString, so the time of
                    // day is dropped and the date text follows the current culture. If the root
                    // has no Config element, Element returns null and Add throws, which ends up as
                    // SYSTEM_ERROR.
                    time = xml.Root.Attribute(Compatibility.Alphaleonis.Resources.SystemTimeLowerCamel).Value;

                    //removes attribute 
                    xml.Root.Attribute(Compatibility.Alphaleonis.Resources.SystemTimeLowerCamel)
                        .Remove();

                    //adds attributes under the <Config> tag but will not be shown to older clients that ignore it
                    //this is used for the HTML flow

                    xml.Root.Element(Compatibility.Alphaleonis.Resources.ConfigUpperCamel).Add(
                        new XElement(Compatibility.Alphaleonis.Resources.SystemTimeUpperCamel,
                            DateTime.Parse(time).ToShortDateString()));
                }

                // With no system time attribute the document is returned as serialized by
                // XDocument.ToString, which leaves out any XML declaration.
                return xml.ToString();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message,
                    Compatibility.Alphaleonis.Resources.GetExamInstanceStatusName,
                    Compatibility.Alphaleonis.Resources.RemovedSystemTimeAttributeForHTML);
                // Every failure in this method, including bad date text, reaches callers as
                // SYSTEM_ERROR.
                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
        }

        /// <summary>
        /// When connected, reads the status from local data if the exam is ADV or has local data,
        /// and otherwise asks the web assessment service. When offline, it always reads the local
        /// instance. The result is wrapped by buildReturnData.
        /// </summary>
        public void GetExamInstanceStatusFromKeycode(string keycode, string hash)
        {
            try
            {
                var _return = "";

                // if connect use the live assessment service and get and update local instance
                if (m_connection.IsConnected)
                {
                    // The int result is cast to EAdvStatus and compared with default(EAdvStatus),
                    // the enum's zero value. Any non-zero value selects the local read.
                    if ((EAdvStatus) m_localExam.CheckExamIsAdvOrHasLocalDataWhenOnline(keycode) != default(EAdvStatus))
                        _return = m_localExam.GetExamInstanceStatusFromLocal(keycode);
                    else
                        _return =
                            m_assessmentServiceWeb.GetExamInstanceStatusFromKeycode(keycode, hash);
                }
                else
                {
                    // if offline read the current local Instance
                    _return = m_localExam.GetExamInstanceStatusFromLocal(keycode);
                }

                var returnData = buildReturnData(_return, "m_localExam.GetExamInstanceStatusFromKeycode()");
            }
            catch (XmlException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "m_localExam.GetExamInstanceStatusFromKeycode()",
                    "Loading XML");

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "m_localExam.GetExamInstanceStatusFromKeycode()",
                    "Loading XML");

                // A CCoreException is logged and turned into error data, so it does not propagate
                // to the caller.
                var returnData = BuildReturnDataOnError(m_helper.BuildFullReturn(ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "m_localExam.GetExamInstanceStatusFromKeycode()",
                    "Loading XML");

                throw new CCoreException(ex.InnerException, EErrorCodes.SYSTEM_ERROR);
            }
        }

        #endregion
    }
}
