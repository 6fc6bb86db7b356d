/*
 * Wraps the assessment web service client for the HTML delivery engine and keeps one shared
 * instance in a static field, which both public factory methods return through
 * CreateInstanceProcess. Keycode validation runs in two steps: a PreCheck call whose JSON reply
 * may carry a challenge, then the service's ValidateKeycode call with the engine fixed to HTML.
 * When that reply requires the secure client and has a non-empty challenge, a handshake response
 * is computed from the package id and client secret and sent along. Every remote call goes through
 * the inherited retry executor with the same retry count and interval constants, and the keycode
 * calls also hold the inherited _soapLock during each attempt. The admin response upload raises
 * the service timeout for its call and passes the executor a callback that sets it back to the
 * default.
 */
using System;
using SecureClientCore.AssessmentService;
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Handshake;
using SecureClientCore.Data;
using System.Web.Services;
using SecureClientCore.Utility;
using ExecutionWithRetries = SecureClientCore.Utility.ExecutionWithRetries;

namespace SecureClientCore.Web
{
    /// <summary>
    /// HTML-engine variant of CAssessmentServiceWeb. Instances can only be obtained through the
    /// static factory methods, because the constructor is private.
    /// </summary>
    public class CAssessmentServiceWebHTML : CAssessmentServiceWeb
    {
        /// <summary>
        /// Shared instance returned by CreateInstance and GetInstance. It is created on the first
        /// call, and later calls reuse it and may re-point its URL.
        /// </summary>
        private static CAssessmentServiceWebHTML m_instance;
        /// <summary>
        /// Base URL and suffix are handed to the base class. Only the first CreateInstanceProcess
        /// call decides them, since later calls never construct again.
        /// </summary>
        private CAssessmentServiceWebHTML(string url, string suffix = "") : base(url, suffix) { }

        /// <summary>
        /// Same behaviour as GetInstance, but returns the concrete type instead of the interface.
        /// </summary>
        public static CAssessmentServiceWebHTML CreateInstance(string url, string suffix = "")
        {
            return CreateInstanceProcess(url, suffix);
        }

        /// <summary>
        /// With the default empty url, this returns the existing instance unchanged, or creates it
        /// from the configured roots if none exists yet.
        /// </summary>
        public static IAssessmentService GetInstance(string url = "", string suffix = "")
        {
            return CreateInstanceProcess(url, suffix);
        }

        /// <summary>
        /// URL choice, traced: with url empty and DELIVERY_ROOT empty, the service URL is
        /// SERVER_ROOT + ASSESSMENTSERVICE_URL. With a non-blank DELIVERY_ROOT it becomes
        /// DELIVERY_ROOT + ASSESSMENTSERVICE_URL, whatever url was passed. That computed URL is
        /// used only when the instance is first created.
        /// </summary>
        private static CAssessmentServiceWebHTML CreateInstanceProcess(string url = "", string suffix = "")
        {
            // A null, empty or whitespace-only url counts as missing here, while the reuse branch
            // below tests only for null or empty.
            bool assessmentServiceURLNeedsChanging = string.IsNullOrWhiteSpace(url);
            string assessmentServiceURL = (assessmentServiceURLNeedsChanging ? ConstantsFactory.GetConstants().SERVER_ROOT : url) + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;
            // A non-blank delivery root takes precedence over both the caller's url and
            // SERVER_ROOT when building the first instance's address.
            string cheeckedDownloadUrl = ConstantsFactory.GetConstants().DELIVERY_ROOT; // DeliveryRoot contains the correct url here
            if (!string.IsNullOrWhiteSpace(cheeckedDownloadUrl))
            {
                assessmentServiceURL = cheeckedDownloadUrl + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;
            }

            // check if an assessment service instance exists
            if (m_instance == null)
            {
                m_instance = new CAssessmentServiceWebHTML(assessmentServiceURL, suffix);
            }
            else if (!string.IsNullOrEmpty(url))
            {
                // On an existing instance, the url is assigned as given, without
                // ASSESSMENTSERVICE_URL appended. The proxy is rebuilt for that url so both stay
                // in step.
                m_instance.AssessmentService.Url = url;
                m_instance.AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
            }
            return m_instance;
        }

        /// <summary>
        /// Picks the handshake algorithm name: the HTML query name only when EngineID equals the
        /// HTML engine value, and the SOAP query name for any other id.
        /// </summary>
        private string GetPrecheckQueryName()
        {
            if (DataBase.EngineID != (int)EDeliveryEngine.HTML) { return CConstants.PRECHECK_SOAP_QUERY; }

            return CConstants.PRECHECK_HTML_QUERY;
        }

        /// <summary>
        /// Validates a keycode against the server. It checks the configured query name and engine
        /// id, runs PreCheck, answers the challenge if one is demanded, then calls the remote
        /// ValidateKeycode under retries and returns its raw string reply.
        /// </summary>
        public override string ValidateKeycode(string keyCode, string hash, bool preCacheMode)
        {
            var logger = Logger.GetInstance();
            logger.LogDebugEvent($"Trying to validate Keycode {keyCode}, precache mode:{preCacheMode} ", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 35);

            // A null, empty or whitespace query name stops validation before any network call,
            // with a generic unknown-error code.
            if (String.IsNullOrWhiteSpace(DataBase.AssessmentQueryName))
            {
                logger.LogCriticalError("The Assessment Query Name is empty", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 8);
                throw new CCoreException(EErrorCodes.E011_UNKNOWN_ERROR);
            }

            // The engine id must be greater than the UNKNOWN value; UNKNOWN itself and anything
            // below it are rejected.
            if (DataBase.EngineID <= (int)EDeliveryEngine.UNKNOWN)
            {
                logger.LogCriticalError(string.Format("The Assessment Engine ID is not valid. ID = {0}", DataBase.EngineID), "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 11);
                throw new CCoreException(EErrorCodes.E011_UNKNOWN_ERROR);
            }
            else
            {
                logger.LogDebugEvent(string.Format("Assesment Engine ID: {0} , Engine Type: {1}", DataBase.AssessmentQueryName, DataBase.EngineID), "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 64);
            }

            // PreCheck returns a JSON string, which is deserialized into the challenge and the
            // RequiresSecureClient flag used below.
            PreCheckResponse preCheckResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PreCheckResponse>(PreCheck(keyCode, DataBase.AssessmentQueryName, DataBase.EngineID));
            string challenge = preCheckResponse.Challenge;
            string challengeResponse = null;

            logger.LogDebugEvent($"PreCheck Response :{(challenge ?? "null")} and {preCheckResponse.RequiresSecureClient}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 45);

            // Secure Client only
            if (preCheckResponse.RequiresSecureClient)
            {
                // A response is computed only when the secure client is required and the challenge
                // is non-empty. In every other case challengeResponse stays null, and the
                // challenge is still forwarded exactly as received.
                if (!string.IsNullOrEmpty(challenge))
                {
                    // The algorithm depends on the engine id through GetPrecheckQueryName, so a
                    // non-HTML engine id gets the SOAP algorithm even though this class always
                    // sends HTML as the engine.
                    IHandshakeHasher handshakeHasher = HandshakeAlgorithmFactory.Create(GetPrecheckQueryName());
                    logger.LogEvent("CAssessmentServiceWebSoap -> Challenging suspected Secure Client on keycode " + keyCode + " with algorithm: " + GetPrecheckQueryName(), "ValidateKeycode", CConstants.ERROR_CATEGORY, 39);
                    // The response is derived from the server's challenge, the package id and the
                    // client secret key held in DataBase.
                    challengeResponse = handshakeHasher.ComputeResponse(challenge, DataBase.PackageId, DataBase.ClientSecretKey);
                    logger.LogDebugEvent($"CAssessmentServiceWebSoap -> Challenge: {challenge} / Response: {challengeResponse}", "ValidateKeycode", CConstants.ERROR_CATEGORY, 44);
                }
            }

            logger.LogDebugEvent("Trying to Validate Keycode", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 56);
            logger.LogDebugEvent($"Keycode is {keyCode}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 12);
            logger.LogDebugEvent($"Hash {hash}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 24);
            logger.LogDebugEvent($"Precache Mode {preCacheMode}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 50);
            logger.LogDebugEvent($"Engine Type {EDeliveryEngine.HTML}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 29);
            logger.LogDebugEvent($"Assessment Name Query {(DataBase.AssessmentQueryName ?? "null")}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 38);
            logger.LogDebugEvent($"Assessment Name Query ID {DataBase.EngineID}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 12);
            logger.LogDebugEvent($"Challenge {(challenge ?? "null")}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 5);
            logger.LogDebugEvent($"ChallengeResponse {(challengeResponse ?? "null")}", "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 27);

            // With no url, this returns the shared instance without changing its URL, or creates
            // it if it does not exist yet. The call below is made on that instance.
            CAssessmentServiceWebHTML instance = CreateInstanceProcess();

            // Each attempt takes _soapLock, so concurrent keycode calls are serialized per
            // attempt. The retry count and interval come from the connection-setup constants.
            string result = m_executionWithRetriesService.ExecuteMethod(_ =>
            {
                lock (_soapLock)
                {
                    // The engine argument is fixed to HTML, while DataBase.EngineID is still
                    // passed separately as the query id.
                    string returnedData = instance.AssessmentService.ValidateKeycode(
                        keyCode,
                        hash,
                        preCacheMode,
                        EDeliveryEngine.HTML,          // <-- this is the difference
                        DataBase.AssessmentQueryName,
                        DataBase.EngineID,
                        (challenge == null) ? null : challenge,
                        (challengeResponse == null) ? null : challengeResponse
                    );

                    logger.LogDebugEvent("returnedData " + returnedData, "ValidateKeycode", CConstants.ERROR_CATEGORY, ErrorID: 27);
                    return returnedData;
                }
            }, null, CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION, CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES, new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "ValidateKeycode" });

            // The server's reply string is returned unparsed; interpreting it is left to the
            // caller.
            return result;
        }


        /// <summary>
        /// This method validate keycode data against server.
        /// </summary>
        /// <param name="keyCode">
        /// keyCode string type.
        /// </param>
        /// <param name="hash">
        /// string type.
        /// </param>
        /// <param name="preCacheMode">
        /// bool type.
        /// </param>
        /// <exception cref="CCoreException">
        /// Thrown when the assessment query name or the engine ID is not valid.
        /// </exception>
        /// <returns>
        /// string type.
        /// </returns>
        public override string ValidateKeycodeUnified(string keyCode, string hash, bool preCacheMode)
        {
            // Follows the same steps as ValidateKeycode and sends the same arguments to the same
            // remote ValidateKeycode call. Only the logged method name and event ids differ.
            var logger = Logger.GetInstance();
            logger.LogDebugEvent($"Trying to validate Keycode {keyCode}, precache mode:{preCacheMode} ", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 134);

            if (String.IsNullOrWhiteSpace(DataBase.AssessmentQueryName))
            {
                logger.LogCriticalError("The Assessment Query Name is empty", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 634);
                throw new CCoreException(EErrorCodes.E011_UNKNOWN_ERROR);
            }

            if (DataBase.EngineID <= (int)EDeliveryEngine.UNKNOWN)
            {
                logger.LogCriticalError($"The Engine ID is not valid. ID = {DataBase.EngineID}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 767);
                throw new CCoreException(EErrorCodes.E011_UNKNOWN_ERROR);
            }
            else
            {
                logger.LogDebugEvent($"Assesment Engine ID: { DataBase.AssessmentQueryName} , Engine Type: {DataBase.EngineID}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 173);
            }

            // The challenge and RequiresSecureClient flag from this PreCheck reply decide whether
            // a handshake response is computed below.
            PreCheckResponse preCheckResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PreCheckResponse>(PreCheck(keyCode, DataBase.AssessmentQueryName, DataBase.EngineID));
            string challenge = preCheckResponse.Challenge;
            string challengeResponse = null;

            logger.LogDebugEvent($"PreCheck Response :{(challenge ?? "null")} and {preCheckResponse.RequiresSecureClient}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 432);

            // Secure Client only
            if (preCheckResponse.RequiresSecureClient)
            {
                // A missing or empty challenge leaves challengeResponse null even when the secure
                // client is required.
                if (!string.IsNullOrEmpty(challenge))
                {
                    IHandshakeHasher handshakeHasher = HandshakeAlgorithmFactory.Create(GetPrecheckQueryName());
                    logger.LogEvent("CAssessmentServiceWebHTML -> Challenging suspected Secure Client on keycode " + keyCode + " with algorithm: " + GetPrecheckQueryName(), "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, 768);
                    challengeResponse = handshakeHasher.ComputeResponse(challenge, DataBase.PackageId, DataBase.ClientSecretKey);
                    logger.LogDebugEvent($"CAssessmentServiceWebHTML -> Challenge: {challenge} / Response: {challengeResponse}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 222);
                }
            }

            logger.LogDebugEvent("Trying to Validate Keycode", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 439);
            logger.LogDebugEvent("Keycode is " + keyCode, "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 229);
            logger.LogDebugEvent("Hash " + hash, "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 769);
            logger.LogDebugEvent($"Precache Mode {preCacheMode}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 770);
            logger.LogDebugEvent($"Engine Type {EDeliveryEngine.HTML}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 442);
            logger.LogDebugEvent($"Assessment Name Query {(DataBase.AssessmentQueryName ?? "null")}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 771);
            logger.LogDebugEvent($"Assessment Name Query ID {DataBase.EngineID}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 447);
            logger.LogDebugEvent($"Challenge {(challenge ?? "null")}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 772);
            logger.LogDebugEvent($"ChallengeResponse {(challengeResponse ?? "null")}", "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 291);

            // Resolves to the shared instance with its current URL left unchanged.
            CAssessmentServiceWebHTML instance = CreateInstanceProcess();

            // As in ValidateKeycode, the lock is held for each retry attempt, not across the whole
            // retry loop.
            string result = m_executionWithRetriesService.ExecuteMethod(_ =>
            {
                lock (_soapLock)
                {
                    string returnedData = instance.AssessmentService.ValidateKeycode(
                        keyCode,
                        hash,
                        preCacheMode,
                        EDeliveryEngine.HTML,          // <-- this is the difference
                        DataBase.AssessmentQueryName,
                        DataBase.EngineID,
                        challenge ?? null,
                        challengeResponse ?? null
                    );

                    logger.LogDebugEvent("returnedData " + returnedData, "ValidateKeycodeUnified", CConstants.ERROR_CATEGORY, ErrorID: 221);
                    return returnedData;
                }
            }, null, CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION, CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES, new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "ValidateKeycodeUnified" });

            return result;
        }


        /// <summary>
        /// Confirms candidate details through the HTML-specific service call under the standard
        /// retry settings, returning the service's string reply.
        /// </summary>
        public override string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode)
        {
            return m_executionWithRetriesService.ExecuteMethod(_ =>
                    AssessmentService.ConfirmCandidateDetailsForHtml(token, examInstanceId, keyCode, hash, clientInformation), null, CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION, CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES, new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "ConfirmCandidateDetailsForSecureClient" });

        }
        /// <summary>
        /// Reuses the HTML confirm call with empty keycode and hash, so only the token, the exam
        /// instance id and the client information are sent. The retry log is labelled with the
        /// confirm method's name.
        /// </summary>
        public override string SynchroniseClientInfo(string token, int examInstanceId, string clientInformation)
        {
            return m_executionWithRetriesService.ExecuteMethod(_ =>
                    AssessmentService.ConfirmCandidateDetailsForHtml(token, examInstanceId, "", "", clientInformation), null, CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION, CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES, new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "ConfirmCandidateDetailsForSecureClient" });

        }

        /// <summary>
        /// Forwards the status code and hash unchanged to the HTML status call under the standard
        /// retries.
        /// </summary>
        public override string SetExamInstanceStatusForSecureClient(string token, int examInstanceId, int status, string hash)
        {
            return m_executionWithRetriesService.ExecuteMethod(_ =>
                                                        AssessmentService.SetExamStatusInProgressForSecureClientHTML(token, examInstanceId, status, hash),
                                                        null,
                                                        CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION,
                                                        CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES,
                                                        new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "SetExamInstanceStatus" });

        }

        /// <summary>
        /// Uploads navigation, item responses and documents for an admin session, sending this
        /// machine's name with them. The by-ref argument lets the service's output reach the caller
        /// through myReturnDocIdXml.
        /// </summary>
        public override string SetExamUserNavigationAndItemResponsesForSecureClientAdmin(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash, string clientInformation, string mydocumentXml, byte[] documentZip, string filter, ref string myReturnDocIdXml)
        {
            // The delegate type takes the retry iteration as its first input and the by-ref output
            // string as its second. The iteration number is not used in the body.
            string result = m_executionWithRetriesService.ExecuteMethod<string>(new ExecutionWithRetries.FuncFirstInputSecondByRef<int, string, string>((int RetryIteration, ref string methodOut) =>
            {
                // The longer upload timeout is set inside the attempt, so every retry runs with
                // it.
                AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;

                return AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdminHTML(token, candidateToken, examInstanceId, userNavigationAndItemXml, hash, System.Environment.MachineName, clientInformation, mydocumentXml, documentZip, filter, ref methodOut
                    );
            })
                                                                   , ref myReturnDocIdXml
                                                                   , () =>
                                                                   {
                                                                       // Sets the timeout back to the default so that later
                                                                       // calls on this client do not keep the upload
                                                                       // timeout.
                                                                       AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                                                                   }
                                                                   , CConstants.ASSESSMENTSERVICE_NUMBER_OF_RETRIES_SETUP_CONNECTION
                                                                   , CConstants.ASSESSMENTSERVICE_INTERVAL_BETWEEN_RETRIES
                                                                   , new ExecutionWithRetries.ExecutionLogDetails { LoggingMethodName = "SetExamUserNavigationAndItemResponsesForSecureClientAdmin" });
            // Returns the service's string result; the document id XML comes back separately
            // through the ref parameter.
            return result;
        }
    }
}
