/*
 * Wraps the generated SOAP client for the assessment service so callers can validate keycodes,
 * download exam packages, items and documents, and upload responses and results. Most methods
 * first check CConnection.GetInstance().IsConnected, then call the service in a loop of about six
 * attempts, sleeping 100 ms times the attempt index after each failure, and throw CCoreException
 * with ESC_COMMS_ERROR when the attempts run out or there is no connection. Keycode validation
 * first posts a JSON precheck to the delivery site and, when a challenge comes back, computes an
 * HMAC response to send with the SOAP validation call. One client object per instance is shared by
 * all methods, and some methods change its Url or Timeout for a single call and put it back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using SecureClientCore.AssessmentService;
using SecureClientCore.Data;
using SecureClientCore.Enums;
using SecureClientCore.Handshake;
using SecureClientCore.Logging;
using SecureClientCore.RestApiClient;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using Surpass.Common.Encryption;

namespace SecureClientCore.Web
{
    /// <summary>
    /// Implements IAssessmentService over one SOAP proxy. Instances come from the shared
    /// GetInstance or from CreateInstance, which returns a fresh, unshared object.
    /// </summary>
    public class CAssessmentServiceWeb : IAssessmentService
    {
        /// <summary>
        /// Set only by the constructor. A non-empty suffix is what makes the constructor attach a
        /// proxy built from the URL.
        /// </summary>
        public string Suffix { get; private set; }

        /// <summary>
        /// One less than the configured retry constant, so loops written as i &lt;=
        /// m_webServiceMaximumRetry make exactly that many attempts. A constant of 3 gives attempts
        /// 0, 1 and 2.
        /// </summary>
        protected readonly int m_webServiceMaximumRetry;

        /// <summary>
        /// Used only by GetExamItemEncryptionKeysForSecureClient, which hands its retry loop to
        /// this service instead of writing its own.
        /// </summary>
        protected IExecutionWithRetriesService m_executionWithRetriesService;

        /// <summary>
        /// Cached instance returned by GetInstance. It is created on the first call and re-pointed
        /// on every later call.
        /// </summary>
        private static CAssessmentServiceWeb m_instance = null;

        /// <summary>
        /// Public and static, so replacing it changes the constants seen by every instance.
        /// Constants are read again on each use, not cached per instance.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// Static, so it serialises the keycode validation SOAP calls across all instances, not
        /// just within one.
        /// </summary>
        protected static readonly object _soapLock = new object();

        /// <summary>
        /// The generated SOAP client. Its Url and Timeout are changed for single calls by the
        /// download and upload methods, so they are shared mutable state between calls on the same
        /// instance.
        /// </summary>
        internal SecureClientCore.AssessmentService.AssessmentService AssessmentService;

        /// <summary>
        /// Builds the SOAP client with the configured timeout and the given URL. Any failure while
        /// doing so, including a URL the client rejects, is logged and turned into
        /// ESC_INVALID_SERVER_ADDRESS.
        /// </summary>
        protected CAssessmentServiceWeb(string url, string suffix = "")
        {
            Suffix = suffix;
            // ASSESSMENTSERVICE_MAXIMUM_RETRIES counts attempts; subtracting one turns it into the
            // last zero-based loop index.
            m_webServiceMaximumRetry = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_MAXIMUM_RETRIES - 1;
            m_executionWithRetriesService = ExecutionWithRetriesService.Instance;

            try
            {
                AssessmentService = new SecureClientCore.AssessmentService.AssessmentService();
                AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                AssessmentService.Url = url;

                // Only a caller-supplied suffix triggers the proxy here. GetInstance passes an
                // empty suffix and sets the proxy itself on later calls.
                if (!string.IsNullOrEmpty(suffix))
                {
                    AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(url);
                }

                Logger.GetInstance().LogDebugEvent("Constructor", nameof(CAssessmentServiceWeb), ".ctor", 49);
            }
            catch (Exception ex)
            {
                // The original exception is only logged; callers see just the error code.
                Logger.GetInstance().LogCriticalError(ex.Message, nameof(CAssessmentServiceWeb), ".ctor", 279);
                throw new CCoreException(EErrorCodes.ESC_INVALID_SERVER_ADDRESS);
            }
        }

        /// <summary>
        /// Each call constructs a new client that is not stored in m_instance, so GetInstance is
        /// unaffected by it.
        /// </summary>
        public static CAssessmentServiceWeb CreateInstance(string url, string suffix = "")
        {
            return new CAssessmentServiceWeb(url, suffix);
        }

        /// <summary>
        /// Works out the service URL from configuration on every call, so a change to the constants
        /// takes effect on the next GetInstance. The first call creates the cached instance; later
        /// calls reuse it and replace its URL and proxy.
        /// </summary>
        public static IAssessmentService GetInstance()
        {
            string defaultServerRoot = ConstantsFactory.GetConstants().SERVER_ROOT;
            string overrideDeliveryRoot = ConstantsFactory.GetConstants().DELIVERY_ROOT;

            // Normalises SERVER_ROOT so the service path is appended after exactly one slash. A
            // root of "srv" becomes "srv/" before ASSESSMENTSERVICE_URL is added.
            if (!defaultServerRoot.EndsWith("/"))
            {
                defaultServerRoot += "/";
            }

            defaultServerRoot = defaultServerRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;
            // A non-blank DELIVERY_ROOT replaces the server root completely. It is joined to
            // ASSESSMENTSERVICE_URL as is, with no slash added.
            if (!string.IsNullOrWhiteSpace(overrideDeliveryRoot))
            {
                defaultServerRoot = overrideDeliveryRoot + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL;
            }

            // A new instance gets an empty suffix, so no proxy is attached on this first path. The
            // proxy is only attached on later calls, through the else branch.
            if (null == m_instance)
            {
                m_instance = new CAssessmentServiceWeb(defaultServerRoot, "");
            }
            else
            {
                // Reuses the existing client and repoints it. The proxy is rebuilt for the new URL
                // each time even if the URL is unchanged.
                m_instance.AssessmentService.Url = defaultServerRoot;
                m_instance.AssessmentService.Proxy = CConnection.GetInstance().BuildProxy(defaultServerRoot);
            }

            return m_instance;
        }

        /// <summary>
        /// Asks the service to destroy the token with up to six attempts. Offline and exhausted
        /// attempts both end in ESC_COMMS_ERROR.
        /// </summary>
        public string destroyToken(string token)
        {
            string retVal;

            if (CConnection.GetInstance().IsConnected)
            {

                // i runs from 0 to 5, six attempts. The sleep after a failure grows 0, 100, 200,
                // 300, 400, 500 ms, including one sleep after the final failure.
                for (int i = 0; i <= 5; ++i)
                {
                    try
                    {
                        retVal = AssessmentService.DestroyToken(token);

                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "destroyToken", 360);

                        // Runs only after a failed attempt. The first failure retries at once
                        // because i is 0.
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "destroyToken", 67);

                // Reached only when all six attempts threw; a successful call returns from inside
                // the loop.
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

            }

            // The same code is used when CConnection reports no connection, so callers cannot tell
            // offline from repeated failure by the code alone.
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Kept only so the interface stays implemented; every call throws NotSupportedException.
        /// </summary>
        [Obsolete("Server method removed")]
        public string CreateContentPackageForExamInstanceForAdminConsole(string token, int examInstanceId, string machineDesc)
        {
            throw new NotSupportedException("Method no longer called - replaced with CreateContentPackageForExamInstances");
        }

        [Obsolete("Server method removed - complex type no longer exists")]
        public object CreateContentPackageForExamInstances(object requestParams)
        {
            throw new NotSupportedException("CreateContentPackageForExamInstances Method no longer called - complex type no longer exists.");
        }

        /// <summary>
        /// Requests the content package for an exam instance, passing the precache flag through
        /// unchanged.
        /// </summary>
        public string CreateContentPackageForExamInstance(string token, int examInstanceId, string machineDesc, bool isPrecacheMode)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    // The per-attempt catch absorbs every exception from the service call. Only
                    // what escapes the loop reaches the outer handlers below.
                    for (int i = 0; i <= 5; i++)
                    {
                        try
                        {
                            string retVal = AssessmentService.CreateContentPackageForExamInstance(token, examInstanceId, machineDesc, isPrecacheMode);

                            return retVal;
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance().LogException(ex
                                , "CAssessmentServiceWeb"
                                , "CreateContentPackageForExamInstance"
                                , 477
                            );
                            Thread.Sleep(100 * i);
                        }
                    }

                    Logger.GetInstance().LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "CreateContentPackageForExamInstance"
                        , 478
                    );

                    // This CCoreException is itself caught by the outer handlers below, because it
                    // is thrown inside the outer try. Its code after the handlers depends on which
                    // one catches it.
                    throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

                }
                catch (WebException ex)
                {
                    // Wraps a WebException's inner exception, not the WebException itself, as the
                    // cause of the comms error.
                    Logger.GetInstance().LogCriticalError(ex.Message
                    , nameof(CAssessmentServiceWeb)
                    , "CreateContentPackageForExamInstance"
                    , 177
                    );

                    throw new CCoreException(ex.InnerException, EErrorCodes.ESC_COMMS_ERROR);
                }
                catch (Exception ex)
                {
                    // Any other exception reaching here is reported as a generic ESC_FAILURE, with
                    // only its message logged.
                    Logger.GetInstance().LogCriticalError(ex.Message
                        , nameof(CAssessmentServiceWeb)
                        , "CreateContentPackageForExamInstance"
                        , 774
                    );

                    throw new CCoreException(EErrorCodes.ESC_FAILURE);
                }
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Same retry shape as CreateContentPackageForExamInstance, but failed attempts are not
        /// logged individually. Only the final give-up is logged.
        /// </summary>
        public string CreatePackageForDocumentInstance(string token, int examInstanceId)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    for (int i = 0; i <= 5; i++)
                    {
                        try
                        {
                            string retVal = AssessmentService.CreatePackageForDocumentInstance(token, examInstanceId);
                            return retVal;

                        }
                        catch (Exception)
                        {
                            // The exception is discarded here; the only trace of a failed attempt
                            // is the delay before the next one.
                            Thread.Sleep(100 * i);
                        }
                    }

                    Logger.GetInstance()
                        .LogCriticalError("Maximum retries exceeded!"
                            , nameof(CAssessmentServiceWeb)
                            , "CreatePackageForDocumentInstance"
                            , 294
                        );

                    throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                            , nameof(CAssessmentServiceWeb)
                            , "CreatePackageForDocumentInstance"
                            , 244
                        );

                    throw new CCoreException(ex.InnerException, EErrorCodes.ESC_COMMS_ERROR);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                        , nameof(CAssessmentServiceWeb)
                        , "CreatePackageForDocumentInstance"
                        , 775
                        );

                    throw new CCoreException(EErrorCodes.ESC_FAILURE);
                }
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Downloads an item's content package as bytes, with six attempts. Retries bypass caches,
        /// and a null result counts as a failure on every attempt but the last.
        /// </summary>
        public byte[] DownloadItemPackage(string token, string itemID, int itemVersion, string keyCodeSuffix)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    for (int i = 0; i <= 5; i++)
                    {
                        try
                        {
                            byte[] retVal;
                            // The first attempt uses the plain URL. Retries add a fresh random
                            // query value so every retry requests a distinct URL and cached
                            // responses are not reused.
                            if (i > 0)
                            {
                                string currentURL = AssessmentService.Url;
                                try
                                {
                                    // A retry with GUID g requests the service URL plus
                                    // "?bypass_cache_id=g". The query string is dropped again in
                                    // the finally block.
                                    AssessmentService.Url = currentURL + "?bypass_cache_id=" + Guid.NewGuid().ToString();
                                    retVal = AssessmentService.DownloadItemContentPackage(token, itemID, itemVersion, keyCodeSuffix);
                                }
                                finally
                                {
                                    // Restores the URL even when the call throws, so the shared
                                    // client never keeps the cache-bypass query for later calls.
                                    AssessmentService.Url = currentURL;
                                }
                            }
                            else
                            {
                                retVal = AssessmentService.DownloadItemContentPackage(token, itemID, itemVersion, keyCodeSuffix);
                            }

                            // A null package is logged with the attempt number, counted from 1.
                            if (retVal == null)
                            {
                                Logger.GetInstance().LogCriticalError($"Item package data is null for Item Id: {itemID}, Item Version: {itemVersion}, retry: {i + 1}" ,
                                nameof(CAssessmentServiceWeb)
                                , "DownloadItemPackage"
                                , 776
                                );

                                // On attempts 0 to 4 the plain Exception forces another retry
                                // through the catch below. On the sixth attempt, i == 5, the null
                                // is returned to the caller.
                                if (i != 5)
                                {
                                    throw new Exception();
                                }
                            }

                            return retVal;

                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance()
                                .LogException(ex, nameof(CAssessmentServiceWeb)
                                    , "DownloadItemPackage"
                                    , 344
                                );

                            // Adds 0 to 24 ms of random jitter before scaling by the attempt
                            // index. Attempt 3 waits between 300 and 372 ms.
                            Random r = new Random();
                            Thread.Sleep((100 + r.Next(25)) * i);
                        }
                    }

                    Logger.GetInstance()
                        .LogCriticalError($"Maximum retries exceeded - failed to download item package data. Item Id: {itemID}, Item Version: { itemVersion}, number of attempts: 11" , 
                        nameof(CAssessmentServiceWeb)
                        , "DownloadItemPackage"
                        , 777
                        );

                    // Thrown inside the outer try, so it passes through the CCoreException handler
                    // below, which rethrows it unchanged.
                    throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

                }
                catch (CCoreException ex)
                {
                    // Lets CCoreExceptions out with their original code, where the next handlers
                    // would recode them.
                    Logger.GetInstance()
                        .LogException(ex, nameof(CAssessmentServiceWeb), "DownloadItemPackage"
                            , 249
                        );

                    throw;
                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                            , nameof(CAssessmentServiceWeb)
                            , "DownloadItemPackage"
                            , 778
                        );

                    throw new CCoreException(ex.InnerException, EErrorCodes.ESC_COMMS_ERROR);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                            , nameof(CAssessmentServiceWeb)
                            , "DownloadItemPackage"
                            , 779
                        );

                    throw new CCoreException(EErrorCodes.ESC_FAILURE);
                }
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Downloads an exam session document with six attempts, using the same cache-bypass URL
        /// trick as DownloadItemPackage on retries. A null result is returned as is.
        /// </summary>
        public byte[] DownloadDocument(string token, string itemID, int examSessionId, int documentId)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    for (int i = 0; i <= 5; i++)
                    {
                        try
                        {
                            // Only retries change the URL. Both branches return directly, so a
                            // successful retry never falls through to the plain call below.
                            if (i > 0)
                            {
                                string currentURL = AssessmentService.Url;
                                try
                                {
                                    AssessmentService.Url = currentURL + "?bypass_cache_id=" + Guid.NewGuid().ToString();
                                    return AssessmentService.DownloadExamSessionDocuments(token, itemID, examSessionId, documentId);
                                }
                                finally
                                {
                                    AssessmentService.Url = currentURL;
                                }
                            }

                            // Reached only on the first attempt, because later attempts return or
                            // throw inside the branch above.
                            return AssessmentService.DownloadExamSessionDocuments(token, itemID, examSessionId, documentId);
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance()
                                .LogException(ex
                                , nameof(CAssessmentServiceWeb), "DownloadDocument"
                                , 780
                            );
                            Thread.Sleep(100 * i);
                        }
                    }

                    Logger.GetInstance()
                        .LogCriticalError("Failed to download item package " + itemID 
                        + " for document: " + documentId + " - maximum retries exceeded",
                                nameof(CAssessmentServiceWeb), "DownloadDocument",
                                462
                        );

                    throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                            , nameof(CAssessmentServiceWeb), "DownloadDocument"
                            , 463
                        );

                    throw new CCoreException(ex.InnerException, EErrorCodes.ESC_COMMS_ERROR);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message
                            , nameof(CAssessmentServiceWeb), "DownloadDocument", 47);

                    throw new CCoreException(EErrorCodes.ESC_FAILURE);
                }
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

        }

        /// <summary>
        /// Kept only for the interface; it always throws NotSupportedException.
        /// </summary>
        [Obsolete("Server method removed - complex type no longer exists")]
        public string GetPreCachedExamDetails(string keyCode, int examInstanceId, string token, string hash)
        {
            throw new NotSupportedException("Method no longer called - replaced with GetPreCachedExamsDetails");
        }

        [Obsolete("Server method removed - complex type no longer exists")]
        public object GetPreCachedExamsDetails(object requestParams)
        {
            throw new NotSupportedException("GetPreCachedExamsDetails Method no longer called - complex type no longer exists.");
        }

        /// <summary>
        /// Validates a keycode for the admin console: it checks the stored values, runs PreCheck,
        /// computes a challenge response when needed, then calls the SOAP validation under the
        /// shared lock with six attempts.
        /// </summary>
        public string ValidateKeycodeForSecureClientAdminConsole(string keyCode, int examInstanceId, string token, string hash)
        {
            Logger.GetInstance()
                .LogDebugEvent(string.Format("ValidateKeycodeForSecureClientAdminConsole({0}, {1})", keyCode, examInstanceId),
                    nameof(CAssessmentServiceWeb),
                    "ValidateKeycodeForSecureClientAdminConsole", 781);

            // DataBase.g1 must be non-blank because it is sent to PreCheck and to the SOAP call;
            // without it the method stops with ESC_FAILURE before any network call.
            if (string.IsNullOrWhiteSpace(DataBase.g1))
            {
                Logger.GetInstance()
                    .LogCriticalError("ChallengeKey is empty, but is required.", nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 782);
                throw new CCoreException(EErrorCodes.ESC_FAILURE);
            }

            // DataBase.x2 must be positive; PreCheck rejects the same condition with an
            // ArgumentException, so this check fails earlier with a CCoreException instead.
            if (DataBase.x2 <= 0)
            {
                Logger.GetInstance()
                    .LogCriticalError(string.Format("ChallengeHashingConfigurationId ({0}) is invalid.", DataBase.x2), nameof(CAssessmentServiceWeb),
                        "ValidateKeycodeForSecureClientAdminConsole", 783);
                throw new CCoreException(EErrorCodes.ESC_FAILURE);
            }

            Logger.GetInstance()
                .LogDebugEvent(string.Format("Validating Keycode with ChallengeKey [{0}] and ChallengeHashingConfigurationId [{1}].", DataBase.g1, DataBase.x2), nameof(CAssessmentServiceWeb),
                    "ValidateKeycodeForSecureClientAdminConsole", 784);

            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            // PreCheck returns JSON text, so it is parsed back into PreCheckResponse here.
            // Exceptions from PreCheck are not caught and reach the caller.
            var precheckResponse = JsonConvert.DeserializeObject<PreCheckResponse>(PreCheck(keyCode, DataBase.g1, DataBase.x2));
            string challengeResponse = null;
            // A response is computed only when both hold: the server requires the secure client
            // and supplied a non-empty challenge. Otherwise challengeResponse stays null and is
            // sent as null.
            if (precheckResponse.RequiresSecureClient && !string.IsNullOrEmpty(precheckResponse.Challenge))
            {
                // DataBase.x2 equal to 2 selects HMAC-SHA512; every other positive value selects
                // HMAC-SHA256.
                var algorithm = DataBase.x2 == 2 ? "HMACSHA512" : "HMACSHA256";
                Logger.GetInstance()
                    .LogEvent("ClientAppDownload did not return a ChallengeResponse for Keycode " + keyCode + " and Algorithm " + algorithm,
                        nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 785);
                var algo = HandshakeAlgorithmFactory.Create(algorithm);
                // The response is derived from the server's challenge and the two stored DataBase
                // values, using the algorithm chosen above.
                challengeResponse = algo.ComputeResponse(precheckResponse.Challenge, DataBase.y3, DataBase.z4);
                Logger.GetInstance()
                    .LogDebugEvent("Algorithm " + precheckResponse.Challenge + " - Test Data: " + challengeResponse, nameof(CAssessmentServiceWeb),
                        "ValidateKeycodeForSecureClientAdminConsole", 133);
            }

            Logger.GetInstance()
                .LogDebugEvent("Calling AssessmentService.ValidateKeyCodeForSecureClientAdminConsole", nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 786);

            Logger.GetInstance()
                .LogDebugEvent("\t keyCode: " + keyCode, nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 787);
            Logger.GetInstance()
                .LogDebugEvent(string.Format("\t preCacheMode: {0}", examInstanceId), nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 255);
            Logger.GetInstance()
                .LogDebugEvent("\t token: " + (string.IsNullOrEmpty(token) ? "null" : "[hidden]"), nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 788);
            Logger.GetInstance()
                .LogDebugEvent("\t hash: " + hash, nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 789);
            Logger.GetInstance()
                .LogDebugEvent("\t challengeKey: " + (DataBase.g1 ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 790);
            Logger.GetInstance()
                .LogDebugEvent("\t challengeHashingConfigurationId: " + DataBase.x2, nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 791);
            Logger.GetInstance().LogDebugEvent("\t challenge: " + (precheckResponse.Challenge ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 651);
            Logger.GetInstance().LogDebugEvent("\t challengeResponse: " + (challengeResponse ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 792);

            // Six attempts. The challenge and its response are computed once above and reused for
            // every attempt, not requested again.
            for (int i = 0; i <= 5; i++)
            {
                try
                {
                    // The lock is held only for the SOAP call. The sleep in the catch runs after
                    // the lock is released, so a retrying thread does not block other validations
                    // while it waits.
                    lock (_soapLock)
                    {
                        return AssessmentService.ValidateKeyCodeForSecureClientAdminConsole(keyCode, examInstanceId, token,
                            hash, DataBase.g1, DataBase.x2, precheckResponse.Challenge, challengeResponse);
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogException(ex, nameof(CAssessmentServiceWeb), "ValidateKeycodeForSecureClientAdminConsole", 793);
                    Thread.Sleep(100 * i);
                }
            }
            Logger.GetInstance()
                .LogCriticalError("ValidateKeycodeForSecureClientAdminConsole - Maximum retries exceeded!", nameof(CAssessmentServiceWeb),
                    "ValidateKeycodeForSecureClientAdminConsole", 794);
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Fetches a style profile by ID with six attempts and throws ESC_COMMS_ERROR up front when
        /// offline.
        /// </summary>
        public CWebServiceReturnOfStyleProfileDownload DownloadStyleProfile(string token, int styleProfileId)
        {
            Logger.GetInstance()
                .LogDebugEvent("Downloading style profile", nameof(CAssessmentServiceWeb),
                    "DownloadStyleProfile", 795);

            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            // A successful call returns from inside the try; only exceptions advance the loop.
            for (int i = 0; i <= 5; ++i)
            {
                try
                {
                    return AssessmentService.GetStyleProfileByID(token, styleProfileId);
                }
                catch (Exception exception)
                {
                    Logger.GetInstance()
                        .LogException(exception, nameof(CAssessmentServiceWeb),
                            "DownloadStyleProfile",
                            796
                        );

                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance()
                .LogCriticalError("Maximum retries exceeded!",
                    nameof(CAssessmentServiceWeb), "DownloadStyleProfile",
                 797
                );

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Validates a keycode for the secure client. It follows the same steps as the admin
        /// console variant but sends the precache flag and the SecureClient delivery engine. It is
        /// virtual, and ValidateKeycodeUnified calls it, so overrides apply to both.
        /// </summary>
        public virtual string ValidateKeycode(string keyCode, string hash, bool preCacheMode)
        {
            Logger.GetInstance()
                .LogDebugEvent($"ValidateKeycode({keyCode}, isPrepcache: {preCacheMode})", nameof(CAssessmentServiceWeb), "ValidateKeycode", 798);

            // Same stored-value preconditions as the admin console variant; either failure ends
            // with ESC_FAILURE before any network call.
            if (string.IsNullOrWhiteSpace(DataBase.g1))
            {
                Logger.GetInstance()
                    .LogCriticalError("ChallengeKey is empty, but is required.", nameof(CAssessmentServiceWeb), "ValidateKeycode", 799);
                throw new CCoreException(EErrorCodes.ESC_FAILURE);
            }

            if (DataBase.x2 <= 0)
            {
                Logger.GetInstance()
                    .LogCriticalError(string.Format("ChallengeHashingConfigurationId ({0}) is invalid.", DataBase.x2), nameof(CAssessmentServiceWeb),
                        "ValidateKeycode", 800);
                throw new CCoreException(EErrorCodes.ESC_FAILURE);
            }

            Logger.GetInstance()
                .LogDebugEvent($"Validating Keycode with ChallengeKey [{DataBase.g1}] and ChallengeHashingConfigurationId [{DataBase.x2}].", nameof(CAssessmentServiceWeb),
                    "ValidateKeycode", 801);

            if (!CConnection.GetInstance().IsConnected)
            {
                Logger.GetInstance().LogError("Not connected to the internet", nameof(CAssessmentServiceWeb),
                    "ValidateKeycode", 802);
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            Logger.GetInstance()
                .LogDebugEvent($"Calling PreCheck with ChallengeKey [{DataBase.g1}] and ChallengeHashingConfigurationId [{DataBase.x2}].", nameof(CAssessmentServiceWeb),
                    "ValidateKeycode", 803);
            // PreCheck does its own retries and throws CCoreException on failure, which propagates
            // from here unchanged.
            var precheckResult = PreCheck(keyCode, DataBase.g1, DataBase.x2);
            Logger.GetInstance()
    .LogDebugEvent("PreCheck internal call getting challenge", nameof(CAssessmentServiceWeb),
        "ValidateKeycode", 754);
            // Round-trips through JSON: PreCheck serialises the REST result to a string and it is
            // deserialised again here.
            var precheckResponse = JsonConvert.DeserializeObject<PreCheckResponse>(precheckResult);

            string challenge = precheckResponse.Challenge;
            string challengeResponse = null;
            Logger.GetInstance()
                .LogDebugEvent($"Precheck Response - Challenge [{(challenge ?? "null")}] - RequiresSecureClient [{precheckResponse.RequiresSecureClient}].", nameof(CAssessmentServiceWeb),
                    "ValidateKeycode", 804);
            // The challenge is captured above before this test, so it is sent to the service even
            // when no response is computed, in which case challengeResponse is null.
            if (precheckResponse.RequiresSecureClient &&
                !string.IsNullOrEmpty(precheckResponse.Challenge))
            {
                // Same selection as in the admin console variant: 2 means HMAC-SHA512, anything
                // else HMAC-SHA256.
                var algorithm = DataBase.x2 == 2 ? "HMACSHA512" : "HMACSHA256";
                Logger.GetInstance()
                    .LogEvent("ClientAppDownload did not return a ChallengeResponse for Keycode " + keyCode + " and Algorithm " + algorithm,
                        nameof(CAssessmentServiceWeb), "ValidateKeycode", 805);
                var algo = HandshakeAlgorithmFactory.Create(algorithm);
                challengeResponse = algo.ComputeResponse(precheckResponse.Challenge, DataBase.y3, DataBase.z4);
                Logger.GetInstance()
                    .LogDebugEvent("Computed Response For Challenge [" + precheckResponse.Challenge + "] is [" + challengeResponse + "]", nameof(CAssessmentServiceWeb),
                        "ValidateKeycode", 806);
            }
            Logger.GetInstance().LogDebugEvent("Provided module CHALLENGE [" + (challenge ?? "null") + "] and RESPONSE [" + (challengeResponse ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycode", 807);

            Logger.GetInstance()
                .LogDebugEvent("Calling AssessmentService.ValidateKeycodeForSecureClient", nameof(CAssessmentServiceWeb), "ValidateKeycode", 808);
            Logger.GetInstance()
                .LogDebugEvent("-- keyCode: " + keyCode, nameof(CAssessmentServiceWeb), "ValidateKeycode", 809);
            Logger.GetInstance()
                .LogDebugEvent("-- hash: " + hash, nameof(CAssessmentServiceWeb), "ValidateKeycode", 810);
            Logger.GetInstance()
                .LogDebugEvent($"-- preCacheMode: {preCacheMode}", nameof(CAssessmentServiceWeb), "ValidateKeycode", 811);
            Logger.GetInstance()
                .LogDebugEvent($"-- Platform: { EDeliveryEngine.SecureClient}", nameof(CAssessmentServiceWeb), "ValidateKeycode", 812);
            Logger.GetInstance()
                .LogDebugEvent("-- challengeKey: " + (DataBase.g1 ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycode", 813);
            Logger.GetInstance()
                .LogDebugEvent("-- challengeHashingConfigurationId: " + DataBase.x2, nameof(CAssessmentServiceWeb), "ValidateKeycode", 814);
            Logger.GetInstance().LogDebugEvent("-- challenge: " + (challenge ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycode", 815);

            Logger.GetInstance().LogDebugEvent("-- challengeResponse: " + (challengeResponse ?? "null"), nameof(CAssessmentServiceWeb), "ValidateKeycode", 816);

            // Six attempts under the static lock, each sending the same challenge and response.
            for (int i = 0; i <= 5; i++)
            {
                try
                {
                    // Keeps concurrent validations from overlapping on the SOAP client; the
                    // success log is written while still holding the lock.
                    lock (_soapLock)
                    {
                        var retVal = AssessmentService.ValidateKeycode(keyCode, hash, preCacheMode, EDeliveryEngine.SecureClient, DataBase.g1, DataBase.x2, challenge, challengeResponse);
                        Logger.GetInstance().LogDebugEvent("ACCESS EXAM SUCCESS", nameof(CAssessmentServiceWeb), "ValidateKeycode", 817);
                        return retVal;
                    }
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogException(ex, nameof(CAssessmentServiceWeb), "ValidateKeycode", 818);
                    Logger.GetInstance().LogError($"Attempt: {(i + 1)}, Exception: {ex.Message}", nameof(CAssessmentServiceWeb),
                        "ValidateKeycode", 819);
                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance()
                .LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "ValidateKeycode", 820);
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Posts the keycode, client app name and hashing configuration ID as JSON to the delivery
        /// site's precheck endpoint. It returns the response serialised back to a JSON string, with
        /// up to six attempts.
        /// </summary>
        public string PreCheck(string keycode, string clientAppName, int hashingConfigId)
        {
            Logger.GetInstance()
                .LogDebugEvent($"PreCheck({keycode}, {clientAppName}, {hashingConfigId})", nameof(CAssessmentServiceWeb), "PreCheck", 821);

            // The ArgumentException names "keyCode" as the parameter, though the check is on
            // clientAppName.
            if (string.IsNullOrEmpty(clientAppName))
            {
                Logger.GetInstance().LogCriticalError("ClientAppName is null or empty" + keycode, nameof(CAssessmentServiceWeb), "PreCheck", 822);
                throw new ArgumentException("ClientAppName cannot be null or empty", "keyCode");
            }

            // Zero or negative IDs are refused before any network use.
            if (hashingConfigId <= 0)
            {
                Logger.GetInstance().LogCriticalError($"HashingConfigId is not valid  {hashingConfigId}: Keycode: {keycode}", nameof(CAssessmentServiceWeb), "PreCheck", 757);
                throw new ArgumentException("HashingConfigId must be provided - Failsafe check", "hashingConfigId");
            }

            Logger.GetInstance().LogDebugEvent($"PreCheck-Begin", nameof(CAssessmentServiceWeb), "PreCheck", 58);

            if (!CConnection.GetInstance().IsConnected)
            {
                Logger.GetInstance().LogError("Not connected to the internet" + keycode, nameof(CAssessmentServiceWeb), "PreCheck", 823);
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            Logger.GetInstance().LogDebugEvent("CConnection.GetInstance().IsConnected == TRUE", nameof(CAssessmentServiceWeb), "PreCheck", 824);

            // PreCheck always goes to DELIVERY_ROOT and never falls back to SERVER_ROOT the way
            // GetInstance does.
            var deliverySitePath = ConstantsFactory.GetConstants().DELIVERY_ROOT;

            Logger.GetInstance().LogDebugEvent("deliverySitePath= " + (deliverySitePath ?? "null"), nameof(CAssessmentServiceWeb), "PreCheck", 825);

            if (string.IsNullOrWhiteSpace(deliverySitePath))
            {
                Logger.GetInstance().LogCriticalError("DELIVERY SITE PATH URL NULL OR EMPTY: Keycode: :" + keycode, nameof(CAssessmentServiceWeb), "PreCheck", 826);
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

            }
            // Trimming first and then adding "/precheck/" leaves exactly one slash, so a root of
            // "site/" or "site" both give "site/precheck/". The trailing slash matters for the
            // relative resolution on the next line: "secureclient/clientapp" is appended to it,
            // giving ".../precheck/secureclient/clientapp"; without the slash it would replace
            // "precheck".
            Uri deliverSiteUri = new Uri($"{deliverySitePath.TrimEnd('/')}/precheck/");

            // Uri can only be absolute if uriString param starts with scheme and host
            var url = new Uri(deliverSiteUri, "secureclient/clientapp");

            Logger.GetInstance()
                .LogDebugEvent($"DELIVERY SITE PATH URL: [{deliverSiteUri}]", nameof(CAssessmentServiceWeb),
                    "PreCheck", 261);

            Logger.GetInstance().LogDebugEvent($"URL: {url}", nameof(CAssessmentServiceWeb), "PreCheck", 827);

            // Anonymous object whose property names come from the variable names: keycode,
            // clientAppName and hashingConfigId.
            var requestBody = new
            {
                keycode,
                clientAppName,
                hashingConfigId
            };

            Logger.GetInstance()
                .LogDebugEvent("Creating payload", nameof(CAssessmentServiceWeb), "PreCheck", 828);

            for (int i = 0; i <= 5; i++)
            {
                try
                {

                    // A new REST client per attempt, disposed at the end of each one, so a failed
                    // attempt leaves no connection state behind.
                    using (var restApiClient = new RestApiClient.RestApiClient(Logger.GetInstance()))
                    {
                        restApiClient.Configure(null, deliverSiteUri);
                        var postTask = restApiClient.PostAsJsonAsync<PreCheckResponse>(requestBody, url);

                        // Blocks until the POST finishes. Failures inside the task surface here as
                        // an AggregateException, handled by the first catch.
                        postTask.Wait();

                        Logger.GetInstance()
                            .LogDebugEvent($"Received response from ClientAppDownload for keycode {keycode}", nameof(CAssessmentServiceWeb),
                                "PreCheck", 263);

                        // Re-serialises the typed result so the method returns plain JSON text to
                        // its callers.
                        return JsonConvert.SerializeObject(postTask.Result);
                    }
                }
                catch (AggregateException ae)
                {
                    // Logs the innermost cause rather than the wrapper, which usually only says
                    // that a task failed.
                    var aggregatedOnlyInnerException = Flatten(ae);

                    Logger.GetInstance()
                        .LogError($"Attempt: {(i + 1)}, KeyCode: {keycode}, ClientAppName: {clientAppName}, HashingConfigId: {hashingConfigId}, Exception: {aggregatedOnlyInnerException.Message}", nameof(CAssessmentServiceWeb),
                            "PreCheck", 829);
                    Logger.GetInstance()
                        .LogError("Error Exception Type:  " + aggregatedOnlyInnerException.GetType().FullName, nameof(CAssessmentServiceWeb),
                            "PreCheck", 830);

                    Logger.GetInstance()
                        .LogError("Error StackTrace: " + aggregatedOnlyInnerException.StackTrace, nameof(CAssessmentServiceWeb),
                            "PreCheck", 831);



                    // Walks the InnerException chain from the AggregateException down and logs
                    // each level. The limit of 37 levels stops the walk even for a very long
                    // chain.
                    Exception viewException = ae;

                    int inner = 0;
                    // Follows InnerException only, so for an AggregateException with several inner
                    // exceptions only the first branch is shown.
                    do
                    {
                        Logger.GetInstance().LogError($"VIEW |{inner}|: {viewException.GetType().FullName} :: {viewException.Message}", nameof(CAssessmentServiceWeb),
                            "PreCheck", 832);
                        viewException = viewException.InnerException;
                        ++inner;
                    } while (viewException != null && inner < 37);

                    // On the sixth attempt this throws from inside the catch. The sibling catch
                    // (Exception) below does not see it, so it leaves the method.
                    if (i == 5)
                    {
                        Logger.GetInstance()
                            .LogCriticalError("PreCheck - Maximum retries exceeded!: KeyCode: " + keycode, nameof(CAssessmentServiceWeb),
                                "PreCheck", 833);
                        Logger.GetInstance()
                            .LogCriticalError("Retry Error:" + aggregatedOnlyInnerException.ToString(), nameof(CAssessmentServiceWeb),
                                "PreCheck", 834);
                        throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
                    }
                    Thread.Sleep(100 * i);
                }
                catch (Exception ex)
                {
                    // Handles failures that are not wrapped in an AggregateException, such as
                    // errors while building the client or serialising the result, with the same
                    // retry rules.
                    Logger.GetInstance().LogError($"Attempt: {(i + 1)}, KeyCode: {keycode}, Exception: {ex.Message}", nameof(CAssessmentServiceWeb), "PreCheck", 266);

                    Logger.GetInstance()
                        .LogError("Error Exception Type:  " + ex.GetType().FullName, nameof(CAssessmentServiceWeb),
                            "PreCheck", 835);
                    Logger.GetInstance()
                        .LogError("Error StackTrace: " + ex.StackTrace, nameof(CAssessmentServiceWeb),
                            "PreCheck", 836);

                    if (ex.InnerException != null)
                    {
                        Logger.GetInstance().LogError("Got Innenr from:  " + ex.InnerException.GetType().FullName + " :: " + ex.InnerException.Message, nameof(CAssessmentServiceWeb),
                            "PreCheck", 55);
                    }

                    // The give-up happens inside the catch on the last attempt, so every iteration
                    // either returns, throws or sleeps and retries.
                    if (i == 5)
                    {
                        Logger.GetInstance().LogCriticalError("PreCheck - Maximum retries exceeded!: KeyCode: " + keycode, nameof(CAssessmentServiceWeb),
                            "PreCheck", 837);
                        Logger.GetInstance().LogCriticalError("Retry Error:" + ex.ToString(), nameof(CAssessmentServiceWeb), "PreCheck", 838);
                        throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
                    }
                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance().LogCriticalError("PreCheck - Maximum retries exceeded!: KeyCode: " + keycode, nameof(CAssessmentServiceWeb), "PreCheck", 839);
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Returns the deepest exception: an AggregateException with exactly one inner exception is
        /// unwrapped, and any exception with an InnerException is followed down. An
        /// AggregateException around A around B yields B.
        /// </summary>
        private Exception Flatten(Exception exception)
        {
            // With several inner exceptions this test fails and the next one follows
            // InnerException, which for an AggregateException is its first inner exception.
            if (exception is AggregateException aggregateException && aggregateException.InnerExceptions.Count == 1)
                return Flatten(aggregateException.InnerException);

            // Recursion ends at the first exception that has no inner exception.
            if (exception.InnerException != null)
                return Flatten(exception.InnerException);

            return exception;
        }


        /// <summary>
        /// Sends the candidate's confirmed details and client information, passing the precache
        /// flag through. Six attempts, and ESC_COMMS_ERROR when offline or exhausted.
        /// </summary>
        public virtual string ConfirmCandidateDetailsForSecureClient(string token, int examInstanceId, string keyCode, string hash, string clientInformation, bool isPrecacheMode)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        string retVal = AssessmentService.ConfirmCandidateDetailsForSecureClient(token, examInstanceId, keyCode, hash, clientInformation, isPrecacheMode);
                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "ConfirmCandidateDetailsForSecureClient"
                                , 840
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "ConfirmCandidateDetailsForSecureClient"
                        , 744
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Sends client information through the candidate-details endpoint. It returns an empty
        /// string instead of throwing, whether offline or after six failed attempts, so callers
        /// must treat "" as failure.
        /// </summary>
        public virtual string SynchroniseClientInfo(string token, int examInstanceId, string clientInformation)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        // Reuses ConfirmCandidateDetailsForSecureClient with an empty keycode and
                        // hash and the precache flag set to true.
                        string retVal = AssessmentService.ConfirmCandidateDetailsForSecureClient(token, examInstanceId, "", "", clientInformation, true);
                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, nameof(CAssessmentServiceWeb), "SynchroniseClientInfo", 841);
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance().LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "SynchroniseClientInfo", 842);
                // Gives up quietly with "" after logging, unlike the sibling methods that throw.
                return "";
            }

            Logger.GetInstance().LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "SynchroniseClientInfo", 843);
            return "";
        }

        /// <summary>
        /// Gets the server time with six attempts. Failed attempts are not logged, and offline and
        /// exhausted cases both throw ESC_COMMS_ERROR.
        /// </summary>
        public string GetSystemTime(string token)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                int i = 0;
                // A while loop with the increment after the catch; this is the same 0 to 5 range
                // and backoff as the for loops elsewhere.
                while (i <= 5)
                {
                    try
                    {
                        return AssessmentService.GetSystemTime(token);
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100 * i);
                    }
                    ++i;
                }
                Logger.GetInstance().LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "GetSystemTime", 844);
            }
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Same shape as GetSystemTime, but the number of attempts comes from the configured retry
        /// constant instead of being fixed at six.
        /// </summary>
        public string GetExamSummaryFeedbackResultForExamInstance(string token, int examInstanceId, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                int i = 0;
                // i runs from 0 to m_webServiceMaximumRetry inclusive, so the attempt count equals
                // ASSESSMENTSERVICE_MAXIMUM_RETRIES.
                while (i <= m_webServiceMaximumRetry)
                {
                    try
                    {
                        return AssessmentService.GetExamSummaryFeedbackResultForExamInstance(token, examInstanceId, hash);
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100 * i);
                    }
                    ++i;
                }
                Logger.GetInstance().LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "GetExamSummaryFeedbackResultForExamInstance", 845);
            }
            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Uploads the given log XML to the central server through the service's sync method with
        /// six attempts.
        /// </summary>
        public string SyncSecureClientLogsWithSecureAssessCentral(string token, string dataXML)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        string value = AssessmentService.SyncSecureLocalLogsintoSecureAsessCentralserver(token, dataXML);
                        return value;

                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "SyncSecureClientLogsWithSecureAssessCentral"
                                , 846
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "SyncSecureClientLogsWithSecureAssessCentral"
                        , 847
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Fetches the exam script through the service's _v2 method with six attempts.
        /// </summary>
        public string GetExamScriptForSecureClient(string token, int examInstanceId, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        return AssessmentService.GetExamScriptForSecureClient_v2(token, examInstanceId, hash);

                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex
                                , nameof(CAssessmentServiceWeb)
                                , "GetExamScriptForSecureClient"
                                , 848
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb), "GetExamScriptForSecureClient"
                        , 849
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Reads an exam instance's status with the configured number of attempts.
        /// </summary>
        public string GetExamInstanceStatus(string token, int examInstanceId, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                // Uses the configured limit, unlike the fixed six attempts of most methods in this
                // class.
                for (int i = 0; i <= m_webServiceMaximumRetry; i++)
                {
                    try
                    {
                        string retVal = AssessmentService.GetExamInstanceStatus(token, examInstanceId, hash);

                        return retVal;

                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "GetExamInstanceStatus"
                                , 850
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "GetExamInstanceStatus"
                        , 851
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Looks up exam instance status by keycode instead of by instance ID, with the same
        /// configured retry limit as GetExamInstanceStatus.
        /// </summary>
        public string GetExamInstanceStatusFromKeycode(string keycode, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= m_webServiceMaximumRetry; i++)
                {
                    try
                    {
                        return AssessmentService.GetExamInstanceStatusFromKeycode(keycode, hash);

                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "GetExamInstanceStatusFromKeycode"
                                , 188
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "GetExamInstanceStatusFromKeycode"
                        , 852
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

        }

        /// <summary>
        /// Kept only for the interface; every call throws NotSupportedException.
        /// </summary>
        [Obsolete("Server method removed")]
        public string getMarkSchemeDocumentForItem(string token, string itemId, int itemVersion)
        {
            throw new NotSupportedException("getMarkSchemeDocumentForItem Method no longer called - replaced with ???????");
        }

        /// <summary>
        /// Sets the exam instance status through SetExamStatusInProgressForSecureClient, passing
        /// the given status value through. Uses the configured retry limit.
        /// </summary>
        public virtual string SetExamInstanceStatusForSecureClient(string token, int examInstanceId, int status, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= m_webServiceMaximumRetry; i++)
                {
                    try
                    {
                        // The status argument is sent as given, even though the service method's
                        // name mentions only the in-progress state.
                        string retVal = AssessmentService.SetExamStatusInProgressForSecureClient(token, examInstanceId, status, hash);

                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, nameof(CAssessmentServiceWeb), "SetExamInstanceStatusForSecureClient", 853);
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance().LogCriticalError("Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "SetExamInstanceStatusForSecureClient", 854);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Checks a PIN for an exam instance with six attempts; the service's reply string is
        /// returned unchanged.
        /// </summary>
        public string ValidatePin(string token, int examInstanceId, string pinNumber, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        string retVal = AssessmentService.ValidatePin(token, examInstanceId, pinNumber, hash);
                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance().LogException(ex, nameof(CAssessmentServiceWeb), "ValidatePin", 855);
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance().LogCriticalError("Maximum retries exceeded!"
                    , nameof(CAssessmentServiceWeb), "ValidatePin"
                    , 856
                );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Uploads navigation, item responses and documents for the admin client under a longer
        /// timeout. The machine name is added to the call, and myReturnDocIdXml is passed by
        /// reference so the service can fill it.
        /// </summary>
        public virtual string SetExamUserNavigationAndItemResponsesForSecureClientAdmin(string token, string candidateToken, int examInstanceId, string userNavigationAndItemXml, string hash,
            string clientInformation, string mydocumentXml, byte[] documentZip, string Filter, ref string myReturnDocIdXml)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        // Raised again at the start of every attempt, because the finally below
                        // resets it after each attempt.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;
                        return AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientAdmin(token, candidateToken, examInstanceId, userNavigationAndItemXml, hash, Environment.MachineName, clientInformation, mydocumentXml, documentZip, Filter, ref myReturnDocIdXml);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex, nameof(CAssessmentServiceWeb), "SetExamUserNavigationAndItemResponsesForSecureClientAdmin", 857);
                        Thread.Sleep(100 * i);
                    }
                    finally
                    {
                        // Runs after every attempt, including the successful one that returns, so
                        // the shared client always goes back to the default timeout.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                    }
                }

                Logger.GetInstance().LogCriticalError("SetExamUserNavigationAndItemResponsesForSecureClientAdmin Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "SetExamUserNavigationAndItemResponsesForSecureClientAdmin", 858);
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Saves navigation and item responses with up to four attempts. It never throws for comms
        /// failures: after failures it returns a user-facing error text, and when offline it
        /// returns an empty string.
        /// </summary>
        public string SetExamUserNavigationAndItemResponses(string token, int examInstanceId, string userNavigationAndItemXml, string hash, EResponseType type)
        {
            var retVal = string.Empty;

            if (CConnection.GetInstance().IsConnected)
            {
                // i runs from 0 to 3, four attempts, with backoff of 0, 100, 200 and 300 ms.
                for (int i = 0; i <= 3; i++)
                {
                    try
                    {
                        try
                        {
                            AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;

                            retVal = AssessmentService.SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2(token, examInstanceId, userNavigationAndItemXml, hash, type);

                            return retVal;
                        }
                        catch (Exception e)
                        {
                            Logger.GetInstance().LogException(e, nameof(CAssessmentServiceWeb), "SetExamUserNavigationAndItemResponses", 859);

                            // Created only to supply an error code and message for the text below;
                            // it is never thrown.
                            CCoreException cce = new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
                            Logger.GetInstance()
                                .LogCriticalError(
                                    "SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2 Maximum retries exceeded!",
                                    nameof(CAssessmentServiceWeb), "SetExamUserNavigationAndItemResponses", 860);

                            // Overwritten on each failed attempt. If all four fail, the caller
                            // receives this text in place of a service reply and must tell them
                            // apart by content.
                            retVal =
                                    "\r\nFailed to save Student Responses\r\n\r\n" +
                                    "Error No : [" + cce.ErrorCode + "]\r\n" +
                                    "Error Message : " + cce.Message + "\r\n\r\n" +
                                    "Results from the Student Component will not be uploaded, if re-Activation is not possible contact the exams team.\r\n" +
                                    "Your local results can be sent to your exams contact via email.\r\n\r\n" +
                                    "Email addresses to use are :\r\n\r\n" +
                                    "assessment_centres@awarding-body.example\r\n" +
                                    "assessment_centres@exam-partner.example\r\n";

                            Thread.Sleep(100 * i);
                        }
                    }
                    finally
                    {
                        // Restores the default timeout after each attempt, whether it succeeded or
                        // failed.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                    }
                }
                // Reached only after all attempts failed, so retVal holds the failure text built
                // above.
                return retVal;
            }

            // Offline path: string.Empty, set at the start of the method.
            return retVal;
        }

        /// <summary>
        /// Fetches a stored item response with the configured retry limit, throwing ESC_COMMS_ERROR
        /// up front when offline.
        /// </summary>
        public string GetItemResponse(string token, string itemId, int itemVersion, int examInstanceId, string hash)
        {
            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }
            for (int i = 0; i <= m_webServiceMaximumRetry; i++)
            {
                try
                {
                    return AssessmentService.GetItemResponse(token, itemId, itemVersion, examInstanceId, hash);

                }
                catch (Exception e)
                {
                    Logger.GetInstance()
                        .LogException(e, nameof(CAssessmentServiceWeb), "GetItemResponse"
                            , 861
                        );
                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance()
                .LogCriticalError("Maximum retries exceeded!"
                    , nameof(CAssessmentServiceWeb), "GetItemResponse"
                    , 862
                );


            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);

        }

        /// <summary>
        /// Submits the exam with the configured retry limit. Each retry sends the same submission
        /// again.
        /// </summary>
        public string SubmitExam(string token, int examInstanceId, string hash)
        {
            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            for (int i = 0; i <= m_webServiceMaximumRetry; i++)
            {
                try
                {
                    return AssessmentService.SubmitExam(token, examInstanceId, hash);
                }
                catch (Exception e)
                {
                    Logger.GetInstance()
                        .LogException(e, nameof(CAssessmentServiceWeb), "SubmitExam"
                            , 863
                        );
                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance()
                .LogCriticalError("SubmitExam Maximum retries exceeded!"
                    , nameof(CAssessmentServiceWeb), "SubmitExam"
                    , 864
                );


            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Sends an already-encrypted section outcome. It returns null when offline but throws a
        /// CCoreException carrying a message when all attempts fail.
        /// </summary>
        public string SubmitSectionOutcome(string token, int examSessionId, int sectionId, string
            encryptedSectionOutcome, string hash)
        {
            if (!CConnection.GetInstance().IsConnected)
            {
                // Offline is reported with a null return, not an exception, so callers must check
                // for null.
                return null;
            }

            for (int i = 0; i <= m_webServiceMaximumRetry; i++)
            {
                try
                {
                    return (AssessmentService.SubmitSectionOutcome(token, examSessionId, sectionId,
                        encryptedSectionOutcome, hash));
                }
                catch (Exception e)
                {
                    Logger.GetInstance()
                        .LogException(e, nameof(CAssessmentServiceWeb), "SubmitSectionOutcome"
                            , 865
                        );
                    Thread.Sleep(100 * i);
                }
            }

            string errorMessage = "SubmitSectionOutcome Maximum retries exceeded!";
            Logger.GetInstance()
                .LogCriticalError(errorMessage
                    , nameof(CAssessmentServiceWeb), "SubmitSectionOutcome"
                    , 866
                );

            // The only give-up path here that also passes a message text into the CCoreException.
            throw new CCoreException(errorMessage, EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Uploads a document archive and its XML description under the longer timeout. A failed
        /// attempt throws ESC_DOCUMENT_UPLOAD_FAILURE straight out of the loop.
        /// </summary>
        public string UploadDocumentsForExamSessionForSecureClientResilence(string token, int examInstanceId, string documentXml, byte[] documentZip, string fileFilter)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= m_webServiceMaximumRetry; i++)
                {
                    try
                    {
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_SET_USER_NAVIGATION_AND_ITEM_RESPONSES_TIMEOUT;
                        return AssessmentService.UploadDocumentsForExamSessionForSecureClientResilence(token, examInstanceId, documentXml, documentZip, fileFilter);
                    }
                    catch (Exception e)
                    {
                        Logger.GetInstance().LogException(e, nameof(CAssessmentServiceWeb), "UploadDocumentsForExamSessionForSecureClientResilence", 867);
                        Console.WriteLine(e.Message);
                        // Leaves the loop on the first failure, so each call makes at most one
                        // upload attempt. The lines after the loop run only when the configured
                        // retry constant makes the loop run zero times.
                        throw new CCoreException(EErrorCodes.ESC_DOCUMENT_UPLOAD_FAILURE);
                    }
                    finally
                    {
                        // Still runs when the catch throws, so the shared client's timeout is
                        // reset before the exception leaves.
                        AssessmentService.Timeout = ConstantsFactory.GetConstants().ASSESSMENTSERVICE_TIMEOUT;
                    }
                }

                Logger.GetInstance().LogCriticalError("SetExamUserNavigationAndItemResponsesForSecureClientResilence Maximum retries exceeded!", nameof(CAssessmentServiceWeb), "UploadDocumentsForExamSessionForSecureClientResilence", 869);
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Fetches the result for an exam instance with six attempts.
        /// </summary>
        public string GetResultForExamInstance(string token, int examInstanceId, string hash)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; i++)
                {
                    try
                    {
                        string retVal = AssessmentService.GetResultForExamInstance(token, examInstanceId, hash);
                        return retVal;
                    }
                    catch (Exception ex)
                    {
                        Logger.GetInstance()
                            .LogException(ex
                                , nameof(CAssessmentServiceWeb), "GetResultForExamInstance"
                                , 870
                            );
                        Thread.Sleep(100 * i);
                    }
                }

                Logger.GetInstance()
                    .LogCriticalError("Maximum retries exceeded!"
                        , nameof(CAssessmentServiceWeb)
                        , "GetResultForExamInstance",
                        871
                    );

                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Kept only for the interface; every call throws NotSupportedException.
        /// </summary>
        [Obsolete("Server method removed")]
        public string GetCentreIDForCentreCode(string token, string centreCode)
        {
            throw new NotSupportedException("GetCentreIDForCentreCode Method no longer called - web service removed.");
        }

        [Obsolete("Server method removed")]
        public string GetCentreCodeForCentreID(string token, int id)
        {
            throw new NotSupportedException("GetCentreCodeForCentreID Method no longer called - web service removed.");
        }

        [Obsolete("Server method removed - complex type no longer exists")]
        public object GetExamsForAutoSynchronisationForCentre(string token, int centreCode)
        {
            throw new NotSupportedException("GetExamsForAutoSynchronisationForCentre Method no longer called - complex type no longer exists.");
        }

        [Obsolete("Server method removed")]
        public string GetStyleProfileReportUrl(string token, int examInstanceId, string hash)
        {
            throw new NotSupportedException("GetStyleProfileReportUrl Method no longer called - web service removed.");
        }

        /// <summary>
        /// Test the connection to the server
        /// Throws an exception if not connected to the server
        /// </summary>
        public string Ping()
        {
            // Makes no connectivity check and no retry, so a failure reaches the caller directly
            // as the SOAP client's exception.
            return AssessmentService.Ping();
        }

        /// <summary>
        /// Fetches data on file-attachment items for an exam instance, with six attempts.
        /// </summary>
        public string GetFileAttachItemsData(string token, int examInstanceId)
        {
            if (!CConnection.GetInstance().IsConnected)
            {
                throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
            }

            for (int i = 0; i <= 5; ++i)
            {
                try
                {
                    return AssessmentService.GetFileAttachItemsData(token, examInstanceId);
                }
                catch (Exception exception)
                {
                    Logger.GetInstance()
                        .LogException(exception, nameof(CAssessmentServiceWeb)
                        , "GetFileAttachItemsData"
                        , 872
                    );

                    Thread.Sleep(100 * i);
                }
            }

            Logger.GetInstance()
                .LogCriticalError("Maximum retries exceeded!"
                    , nameof(CAssessmentServiceWeb)
                    , "GetFileAttachItemsData",
                 873
                );

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        /// <summary>
        /// Sends a batch of keycodes with hashes for a state check in one call, with six attempts.
        /// </summary>
        public string CheckExamsState(ExamKeyCodeWithHash[] exams)
        {
            // When offline the loop is skipped and execution falls through to the same log and
            // ESC_COMMS_ERROR as exhausted attempts.
            if (CConnection.GetInstance().IsConnected)
            {
                for (int i = 0; i <= 5; ++i)
                {
                    try
                    {
                        return AssessmentService.CheckExamsState(exams);
                    }
                    catch (Exception exception)
                    {
                        Logger.GetInstance().LogException(exception, nameof(CAssessmentServiceWeb), "CheckExamsState", 531);
                        Thread.Sleep(100 * i);
                    }
                }
            }

            Logger.GetInstance()
                .LogCriticalError("Maximum retries exceeded!"
                    , nameof(CAssessmentServiceWeb)
                    , "CheckExamsState",
                 874
                );

            throw new CCoreException(EErrorCodes.ESC_COMMS_ERROR);
        }

        [Obsolete("Server method removed")]
        public string DownloadAudioChunks(string token, int documentId, string itemId, int examSessionId)
        {
            throw new NotSupportedException("DownloadAudioChunks Method no longer called - web service removed.");


        }


        /// <summary>
        /// Passes the message straight to the service with no connection check, retry or exception
        /// handling.
        /// </summary>
        public string LogMessage(string token, string message, ELoggingLevel level)
        {
            return AssessmentService.LogMessage(token, message, level);
        }

        /// <summary>
        /// Downloads exam item data and builds a map from item id to its key held as a
        /// SecureString. The retry handling is left to the execution-with-retries service.
        /// </summary>
        public Dictionary<string, SecureString> GetExamItemEncryptionKeysForSecureClient(string token, int examInstanceId, string hash)
        {
            // Created once outside the delegate, so entries added by an attempt that later fails
            // are still present when a retry fills the map again.
            var examItemEncryptionKeys = new Dictionary<string, SecureString>();

            // The delegate runs one download and parse; the other arguments configure the retry
            // service and its log line, which receives the exam instance ID.
            return m_executionWithRetriesService.ExecuteMethod(delegate
                {
                    var examData = AssessmentService.GetExamItemsExtraInfoForSecureClient(token, examInstanceId, hash);
                    // Only a reply beginning with the literal "<data>", matched case-sensitively,
                    // is parsed; anything else is logged and the map is returned as it stands.
                    if (examData.StartsWith("<data>"))
                    {
                        var xDoc = XDocument.Parse(examData);
                        var dpApiEncryption = new DpApiEncryption();
                        foreach (XElement dataXElement in xDoc.Descendants("dataItem"))
                        {
                            var id = dataXElement.Element("id").Value;
                            var encryptionKeyTextElementValue = dataXElement.Element("eK").Value;
                            // Each eK value is Base64 text; its decoded bytes are read as UTF-8
                            // before being wrapped. Invalid Base64 throws FormatException out of
                            // the delegate, and a missing id or eK element throws
                            // NullReferenceException.
                            var encryptionKeyBytes = Convert.FromBase64String(encryptionKeyTextElementValue);
                            var encryptionKey =
                                dpApiEncryption.ToSecureString(new UTF8Encoding().GetString(encryptionKeyBytes));

                            // Assigning by index means a repeated id replaces the earlier key
                            // instead of throwing.
                            examItemEncryptionKeys[id] = encryptionKey;
                        }
                    }
                    else
                    {
                        // The whole unexpected reply is written to the log, and the method carries
                        // on without throwing.
                        Logger.GetInstance()
                            .LogCriticalError($"Invalid Exam Data stream xml returned:: {examData}", nameof(CAssessmentServiceWeb), "GetExamItemEncryptionKeysForSecureClient", 875);
                    }

                    // Returns the same dictionary instance on every attempt; it is empty when no
                    // attempt produced a parseable reply.
                    return examItemEncryptionKeys;
                },
                null,
                6,
                100,
                new ExecutionLogDetails { LoggingArgs = new object[] { examInstanceId }, LoggingMethodName = "GetExamItemEncryptionKeysForSecureClient", LoggingTemplate = "GetExamItemEncryptionKeysForSecureClient attempt {0} - calling API." });
        }
        /// <summary>
        /// Delegates to the virtual ValidateKeycode, so a subclass override of that method also
        /// changes this one.
        /// </summary>
        public virtual string ValidateKeycodeUnified(string keyCode, string hash, bool preCacheMode)
        {
            return ValidateKeycode(keyCode, hash, preCacheMode);
        }
    }
}
