using System;
using System.IO;
using System.Web.Services;

using SecureClientCore.AssessmentService;
using SecureClientCore.Data;
using SecureClientCore.Handshake;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Utility;
using SecureClientCore.Module.Constants;
using System.Net;
using SecureClient.Common;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Logging;

namespace SecureClientCore.Web
{
    /// <summary>
    /// Web assessment-service client for the HTML delivery path. Every public entry point shares
    /// one instance, so the endpoint URL and proxy set on it apply to all callers.
    /// </summary>
    public class CAssessmentServiceWebHTML : CAssessmentServiceWeb
    {
        /// <summary>
        /// Private so that GetInstanceInternal is the only way to build this class. This keeps
        /// m_instance the single object of this type.
        /// </summary>
        private CAssessmentServiceWebHTML(String server, String suffix = "") :
            base(server, suffix)
        {
        }

        /// <summary>
        /// Set by the first GetInstanceInternal call and never replaced after that. Later calls can
        /// only change its Url and Proxy.
        /// </summary>
        private static CAssessmentServiceWebHTML m_instance;

        /// <summary>
        /// Returns the same shared object as GetInstance, but typed as the concrete class. The
        /// suffix only takes effect if this call is the one that creates the instance.
        /// </summary>
        public static CAssessmentServiceWebHTML CreateInstance(String url, String suffix = "")
        {
            return GetInstanceInternal(url, suffix);
        }

        /// <summary>
        /// Interface-typed access to the shared instance. An empty url returns the existing object
        /// unchanged.
        /// </summary>
        public static IAssessmentService GetInstance(String url = "", String suffix = "")
        {
            return GetInstanceInternal(url, suffix);
        }

        /// <summary>
        /// The first call builds the endpoint. Later calls with a non-empty url re-point the
        /// existing instance, and any suffix passed to them is ignored.
        /// </summary>
        private static CAssessmentServiceWebHTML GetInstanceInternal(String url = "", String suffix = "")
        {
            //---------------
            // 1. Create
            //---------------
            if (m_instance == null)
            {
                String serverPath = String.IsNullOrWhiteSpace(url) ? String.Format("{0}{1}", ConstantsFactory.GetConstants().SERVER_ROOT, ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL) : String.Format("{0}{1}", url, ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL);

                String deliveryServicePath = ConstantsFactory.GetConstants().DELIVERY_ROOT;

                // A non-blank DELIVERY_ROOT overrides both choices above, including an explicitly
                // passed url.
                if (!String.IsNullOrWhiteSpace(deliveryServicePath))
                    serverPath = String.Format("{0}{1}", deliveryServicePath, ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL);

                m_instance = new CAssessmentServiceWebHTML(serverPath, suffix);
            }
            //---------------
            // 2. Handle user configurable server assessment location
            //---------------
            else if (!String.IsNullOrEmpty(url))
            {
                //---------------
                // a. update server assessment location for all instances
                //---------------
                m_instance.AssessmentService.Url = url;
                // The proxy is rebuilt for the new url so that it matches the endpoint. Here the
                // url is used as given: ASSESSMENTSERVICE_URL is not appended and DELIVERY_ROOT is
                // not consulted.
                m_instance.AssessmentService.Proxy = (IWebProxy)CConnection.GetInstance().BuildProxy(url);
            }

            //---------
            // Return
            //---------
            return m_instance;
        }

        /// <summary>
        /// Picks the handshake hasher from the stored delivery engine. Offline gets the native
        /// SHA-256 variant and every other value gets the managed one. Both sides of the handshake
        /// must use the same choice.
        /// </summary>
        private String GetHasherAlgorithm()
        {
            if (DataBase.LoginData.DeliveryEngine == (int)EDeliveryEngine.Offline)
                return HashAlgorithmConstants.SHA256_Native;
            else
                return HashAlgorithmConstants.SHA256_Managed;
        }

        /// <summary>
        /// Authenticate the keycode
        /// </summary>
        /// <param name="keyCode">the keycode for the exam</param>
        /// <param name="hash">hash value</param>
        /// <param name="preCacheMode">loginForPrecache?</param>
        /// <returns></returns>
        public override String ValidateKeycode(String keyCode, String hash, bool preCacheMode)
        {
            // ValidateKeycode and ValidateKeycodeUnified run the same steps and call the same
            // service method, differing only in their logging identifiers. A change to one should
            // be mirrored in the other.
            var logger = Logger.GetInstance();

            // Log the ValidateKeycode() entry
            logger.LogDebugEvent(string.Format("Authenticating keycode '{0}' (preCacheMode = '{1}')", keyCode, preCacheMode), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // An exam location is required because it is sent both to PreCheck and to the service
            // call below.
            if (String.IsNullOrWhiteSpace(DataBase.examLocation))
            {
                logger.LogCriticalError(CoreErrorCodes.Client_NoExamLocation, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
                // Both precondition failures throw the same generic code. Only the critical log
                // entry tells them apart.
                throw new CCoreException(EErrorCodes.GeneralClientMessageAJAX);
            }

            // Only delivery engine values of 4 and above go on to PreCheck.
            if (DataBase.LoginData.DeliveryEngine <= 3)
            {
                logger.LogCriticalError(String.Format(CoreErrorCodes.Client_InvalidDeliveryEngine, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
                throw new CCoreException(EErrorCodes.GeneralClientMessageAJAX);
            }

            // Log entry into ValidateKeycode (HTML) method
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.AuthenticationViaKeyCodeHTML, DataBase.examLocation, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            //----------------
            // 1. Prep
            //----------------
            String challenge = null, challengeResponse = null;

            //-----------------
            // 2. Execute
            //-----------------
            //---------------------
            // 2a. Precheck to see does it require handshake
            //---------------------
            PreCheckResponse precheckResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PreCheckResponse>(this.PreCheck(keyCode, DataBase.examLocation, DataBase.LoginData.DeliveryEngine));
            // The challenge may be null or empty. In that case no response is computed and the
            // service receives a null challengeResponse.
            challenge = precheckResponse.Challenge;

            // Log the challenge that was rcvd from the PreCheck request above and indicate if Secure Client requires it to process the response
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.PreCheckReceivedResponseHTML, (challenge == null ? NoneAvailable : challenge), precheckResponse.RequiresSecureClient), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            //---------------------
            // 2b. Generate challenge response
            //---------------------
            if (precheckResponse.RequiresSecureClient)
            {
                // A response is produced only when the server both requires Secure Client and
                // supplied a non-empty challenge.
                if (!string.IsNullOrEmpty(challenge))
                {
                    var hasher = HandshakeAlgorithmFactory.Create(this.GetHasherAlgorithm());
                    logger.LogEvent("Handshake - with keycode '" + keyCode + "' Hasher '" + GetHasherAlgorithm(), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
                    // The response depends on the challenge and the two stored handshake salts. A
                    // different hasher or different salts give a response the server will not
                    // accept.
                    challengeResponse = hasher.ComputeResponse(challenge, DataBase.HandShakeSalt1, DataBase.HandShakeSalt2);

                    // Log the challengeResponse generated
                    logger.LogDebugEvent(CoreWebLogMessages.PreChallengeResponseGeneratingHTML + challenge + CoreWebLogMessages.PostChallengeResponseGeneratingHTML + challengeResponse, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
                }
            }

            // Log the call to the assessment service
            logger.LogDebugEvent(CoreWebLogMessages.AssessmentServiceCallHTML, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // Log the keycode
            logger.LogDebugEvent(CoreWebLogMessages.KeyCodeHTML + keyCode, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // Log the hash that was sent to the Authentication method
            logger.LogDebugEvent(CoreWebLogMessages.HashHTML + hash, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // Log the preCacheMode flag
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.PreCacheModeHTML, preCacheMode), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // Log the engine flag and the login details that were sent to the authentication method
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.DeliveryEngineFlagHTML, SecureClientCore.AssessmentService.EDeliveryEngine.HTML), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(CoreWebLogMessages.LoginLocationIDHTML + (DataBase.examLocation == null ? NoneAvailable : DataBase.examLocation), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.LoginDataZoneIDHTML, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(CoreWebLogMessages.LoginDataChallengeHTML + (challenge == null ? NoneAvailable : challenge), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            // Log the challenge response that was sent to the Authentication method
            logger.LogDebugEvent(CoreWebLogMessages.LoginDataChallengeResponseHTML + (challengeResponse == null ? NoneAvailable : challengeResponse), SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

            //----------------
            // 3. Timeout for request/response not specified, defaulting to DEFAULT
            //----------------
            var instance = GetInstanceInternal();

            // The challenge and its response are computed once, before this point. Every retry
            // attempt therefore resends the same pair and does not run a fresh PreCheck.
            return m_executionWithRetriesService.ExecuteMethod(
                (id) =>
                {
                    // The shared service object is used by every caller of the singleton. Calls
                    // made under _soapLock are serialized, one at a time.
                    lock (_soapLock)
                    {
                        var resultsValidateKeycode = instance.AssessmentService.ValidateKeycode(
                                                keyCode,
                                                hash,
                                                preCacheMode,
                                                (SecureClientCore.AssessmentService.EDeliveryEngine)SecureClientCore.AssessmentService.EDeliveryEngine.HTML,
                                                DataBase.examLocation,
                                                DataBase.LoginData.DeliveryEngine,
                                                challenge, challengeResponse);
                        logger.LogDebugEvent(CoreWebLogMessages.AssessmentServiceRtnHTML, SClientMethod.ValidateKeycode, SClientClass.CAssessmentServiceWebHTML);

                        return resultsValidateKeycode;
                    }
                },
                logDetails: new ExecutionLogDetails { LoggingMethodName = "ValidateKeycode" }
            );
        }

        /// <summary>
        /// Authenticate the keycode with unified mark
        /// </summary>
        /// <param name="keyCode">the keycode for the exam</param>
        /// <param name="hash">hash value</param>
        /// <param name="preCacheMode">loginForPrecache?</param>
        /// <returns></returns>
        public override String ValidateKeycodeUnified(String keyCode, String hash, bool preCacheMode)
        {
            // Mirrors ValidateKeycode step for step. Only the SClientMethod values and the retry
            // log name differ.
            var logger = Logger.GetInstance();

            // Log the ValidateKeycodeUnified() entry
            logger.LogDebugEvent(string.Format("Authenticating keycode '{0}' (preCacheMode = '{1}')", keyCode, preCacheMode), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            if (String.IsNullOrWhiteSpace(DataBase.examLocation))
            {
                logger.LogCriticalError(CoreErrorCodes.Client_NoExamLocation, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
                throw new CCoreException(EErrorCodes.GeneralClientMessageAJAX);
            }

            // Same engine rule as ValidateKeycode: values of 3 or below throw before any network
            // call.
            if (DataBase.LoginData.DeliveryEngine <= 3)
            {
                logger.LogCriticalError(String.Format(CoreErrorCodes.Client_InvalidDeliveryEngine, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
                throw new CCoreException(EErrorCodes.GeneralClientMessageAJAX);
            }

            // Log entry into ValidateKeycodeUnified (Unified HTML) method
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.AuthenticationViaKeyCodeHTML, DataBase.examLocation, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            //----------------
            // 1. Prep
            //----------------
            String challenge = null, challengeResponse = null;

            //-----------------
            // 2. Execute
            //-----------------
            //---------------------
            // 2a. Precheck to see does it require handshake
            //---------------------

            PreCheckResponse precheckResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PreCheckResponse>(this.PreCheck(keyCode, DataBase.examLocation, DataBase.LoginData.DeliveryEngine));
            challenge = precheckResponse.Challenge;

            // Log the challenge that was rcvd from the PreCheck request above and indicate if Secure Client requires it to process the response
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.PreCheckReceivedResponseHTML, (challenge == null ? NoneAvailable : challenge), precheckResponse.RequiresSecureClient), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            //---------------------
            // 2b. Generate challenge response
            //---------------------
            if (precheckResponse.RequiresSecureClient)
            {
                // As in ValidateKeycode, an empty challenge leaves challengeResponse null even
                // when Secure Client is required.
                if (!string.IsNullOrEmpty(challenge))
                {
                    var hasher = HandshakeAlgorithmFactory.Create(this.GetHasherAlgorithm());
                    logger.LogEvent("Handshake - with keycode '" + keyCode + "' Hasher '" + GetHasherAlgorithm(), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
                    challengeResponse = hasher.ComputeResponse(challenge, DataBase.HandShakeSalt1, DataBase.HandShakeSalt2);

                    // Log the challengeResponse generated
                    logger.LogDebugEvent(CoreWebLogMessages.PreChallengeResponseGeneratingHTML + challenge + CoreWebLogMessages.PostChallengeResponseGeneratingHTML + challengeResponse, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
                }
            }

            // Log the call to the assessment service
            logger.LogDebugEvent(CoreWebLogMessages.AssessmentServiceCallHTML, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            // Log the keycode
            logger.LogDebugEvent(CoreWebLogMessages.KeyCodeHTML + keyCode, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            // Log the hash that was sent to the Authentication method
            logger.LogDebugEvent(CoreWebLogMessages.HashHTML + hash, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            // Log the preCacheMode flag
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.PreCacheModeHTML, preCacheMode), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            // Log the engine flag and the login details that were sent to the authentication method
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.DeliveryEngineFlagHTML, SecureClientCore.AssessmentService.EDeliveryEngine.HTML), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(CoreWebLogMessages.LoginLocationIDHTML + (DataBase.examLocation == null ? NoneAvailable : DataBase.examLocation), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(String.Format(CoreWebLogMessages.LoginDataZoneIDHTML, DataBase.LoginData.DeliveryEngine), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);
            logger.LogDebugEvent(CoreWebLogMessages.LoginDataChallengeHTML + (challenge == null ? NoneAvailable : challenge), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            // Log the challenge response that was sent to the Authentication method
            logger.LogDebugEvent(CoreWebLogMessages.LoginDataChallengeResponseHTML + (challengeResponse == null ? NoneAvailable : challengeResponse), SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

            //----------------
            // 3. Timeout for request/response not specified, defaulting to DEFAULT
            //----------------
            var instance = GetInstanceInternal();

            // Retries reuse the challenge and response already computed above.
            return m_executionWithRetriesService.ExecuteMethod(
                (id) =>
                {
                    lock (_soapLock)
                    {
                        // This calls the same ValidateKeycode service operation as the non-unified
                        // method, with identical arguments.
                        var resultsValidateKeycode = instance.AssessmentService.ValidateKeycode(
                                                keyCode,
                                                hash,
                                                preCacheMode,
                                                (SecureClientCore.AssessmentService.EDeliveryEngine)SecureClientCore.AssessmentService.EDeliveryEngine.HTML,
                                                DataBase.examLocation,
                                                DataBase.LoginData.DeliveryEngine,
                                                challenge, challengeResponse);
                        logger.LogDebugEvent(CoreWebLogMessages.AssessmentServiceRtnHTML, SClientMethod.ValidateKeycodeUnified, SClientClass.CAssessmentServiceWebHTML);

                        return resultsValidateKeycode;
                    }
                },
                logDetails: new ExecutionLogDetails { LoggingMethodName = "ValidateKeycodeUnified" }
                );
        }

        /// <summary>
        /// Confirm candidate details for adaptive, validates candidate based on keycode, hash and client info
        /// </summary>
        /// <param name="token">candidate access token</param>
        /// <param name="examInstanceId">exam instance id</param>
        /// <param name="keyCode">keycode for the exam</param>
        /// <param name="hash">hash value</param>
        /// <param name="clientInformation">XML containing client app versions, OS versions and other client info</param>
        /// <param name="isPrecacheMode">precache mode?</param>
        /// <returns>a validation receipt indicating candidate is verified</returns>
        public override String ConfirmCandidateDetailsForSecureClient(String token, int examInstanceId, String keyCode, String hash, String clientInformation, bool isPrecacheMode)
        {
            // Each retry attempt repeats the full ConfirmCandidateDetailsForHtml call with the
            // same arguments.
            return
                m_executionWithRetriesService.ExecuteMethod(
                    (id) =>
                    AssessmentService.ConfirmCandidateDetailsForHtml(token, examInstanceId, keyCode, hash, clientInformation),
                    logDetails: new ExecutionLogDetails { LoggingMethodName = "ConfirmCandidateDetailsForSecureClient" }
                );
        }

        /// <summary>
        /// Used by Newer Admin version to Confirm candidate details for adaptive, validates candidate based on the validation token acquired and client info
        /// </summary>
        /// <param name="token">candidate access token</param>
        /// <param name="examInstanceId">exam instance id</param>
        /// <param name="clientInformation">XML containing client app versions, OS versions and other client info</param>
        /// <returns>a validation receipt indicating candidate is verified</returns>
        public override String SynchroniseClientInfo(String token, int examInstanceId, String clientInformation)
        {
            // Uses the same service operation as ConfirmCandidateDetailsForSecureClient. Empty
            // strings are passed for keyCode and hash, so only the token, exam instance id and
            // client information identify the candidate.
            return m_executionWithRetriesService.ExecuteMethod(
                    (id) =>
                    AssessmentService.ConfirmCandidateDetailsForHtml(token, examInstanceId, "", "", clientInformation),
                    logDetails: new ExecutionLogDetails { LoggingMethodName = "SynchroniseClientInfo" }
            );

        }
        /// <summary>
        /// Set the exam instance status as required for client: InSetup/InProgress - must be in order.
        /// Used for Secure client by HTML, SCORM and Adopted HTML exams
        /// Token must be valid and belong to the Exam Instance
        /// </summary>
        /// <param name="token">candidate access token</param>
        /// <param name="examInstanceId">exam instance id</param>
        /// <param name="status">exam instance status</param>
        /// <param name="hash">hash value</param>
        public override String SetExamInstanceStatusForSecureClient(String token, int examInstanceId, int status, String hash)
        {
            // The summary requires the status changes to arrive in order, InSetup before
            // InProgress. Callers must not skip a step.
            return
                m_executionWithRetriesService.ExecuteMethod(
                    (id) =>
                    this.AssessmentService.SetExamStatusInProgressForSecureClientHTML(token, examInstanceId, status, hash),
                    logDetails: new ExecutionLogDetails { LoggingMethodName = "SetExamInstanceStatusForSecureClient" }
                );

        }

        /// <summary>
        /// This is used by the admin tool to set the exam user navigation and item response for html exam types.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="candidateToken">The candidate token.</param>
        /// <param name="examInstanceId">The exam instance identifier.</param>
        /// <param name="userNavigationAndItemXml">The user navigation and item XML.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="clientInformation">The client information is the environment details</param>
        /// <param name="mydocumentXml">The mydocument XML.</param>
        /// <param name="documentZip">The document zip.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="myReturnDocIdXml">My return document id XML.</param>
        /// <returns>The update status</returns>

        public override String SetExamUserNavigationAndItemResponsesForSecureClientAdmin(String token, String candidateToken, int examInstanceId, String userNavigationAndItemXml, String hash, String clientInformation, String mydocumentXml, byte[] documentZip, String filter, ref String myReturnDocIdXml)
        {
            // myReturnDocIdXml is threaded by ref into the attempt delegate, so the document id
            // XML returned by the service lands in the caller's variable.
            return
                m_executionWithRetriesService.ExecuteMethod<String>(
                    (int requestId, ref String returnDocIdXml) =>
                    {
                        // The dedicated timeout is set inside the attempt delegate, so it is
                        // applied again on every retry. It changes Timeout on the shared service
                        // object, which every other caller also uses.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;
                        // The local machine name is sent alongside clientInformation to identify
                        // the submitting workstation.
                        return AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTML(token, candidateToken, examInstanceId, userNavigationAndItemXml, hash, Environment.MachineName, clientInformation, mydocumentXml, documentZip, filter, ref returnDocIdXml);
                    },
                    ref myReturnDocIdXml,
                    () =>
                    {
                        // Puts the shared service back to ASSESSMENTSERVICE_TIMEOUT, so later
                        // calls on the singleton do not keep the navigation-and-responses timeout.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                    },
                    logDetails: new ExecutionLogDetails { LoggingMethodName = "SetExamUserNavigationAndItemResponsesForSecureClientAdmin" }
                );
        }
    }
}
