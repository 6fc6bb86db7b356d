/*
 * Wraps a generated invigilation web-service proxy behind IInvigilateService, adding a shared
 * instance, an online check, retries and error translation. GetInstance builds the service URL
 * from SERVER_ROOT and INVIGILATESERVICE_URL on every call. It creates the wrapper once and
 * afterwards re-points that wrapper's URL and proxy. Each remote method first asks CConnection
 * whether the client is online, then calls the proxy in a retry loop with a growing pause, logging
 * each failed attempt. Every failure that reaches the caller is a CCoreException: HostNotFound
 * when offline or when attempts run out, otherwise a code chosen by exception type.
 */
namespace SecureClientCore.Web
{
    using System;
    using System.Net;
    using System.Threading;
    using SecureClientCore.InvigilateService;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;

    public class CInvigilateService : IInvigilateService
    {
        /// <summary>
        /// The constants factory.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The m_instance.
        /// </summary>
        private static CInvigilateService m_instance;

        /// <summary>
        /// The invigilate service.
        /// </summary>
        private readonly InvigilateService InvigilateService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CInvigilateService"/> class.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="suffix"></param>
        public CInvigilateService(string url, string suffix = "")
        {
            Suffix = suffix;
            try
            {
                InvigilateService = new InvigilateService();

                // With no suffix the proxy gets the configured timeout and the given URL directly;
                // with a suffix only a proxy is built from the URL, and neither Timeout nor Url is
                // assigned here.
                if (string.IsNullOrEmpty(suffix))
                {
                    InvigilateService.Timeout = ConstantsFactory.GetConstants().INVIGILATESERVICE_TIMEOUT;
                    InvigilateService.Url = url;
                }
                else
                {
                    InvigilateService.Proxy = CConnection.GetInstance().BuildProxy(url);
                }
                Logger.GetInstance()
                    .LogDebugEvent(
                        "InvigilateService Created.",
                        "CInvigilateService.ctor",
                        "WebService/CInvigilateService.cs",
                        55);
            }
            catch (Exception ex)
            {
                // Any construction failure, including one from the constants or connection lookup,
                // is logged and replaced by WebServiceFailed, so callers lose the original
                // exception type.
                Logger.GetInstance()
                    .LogCriticalError(ex.Message, "CInvigilateService.ctor", "WebService/CInvigilateService.cs", 62);
                throw new CCoreException(EErrorCodes.WebServiceFailed);
            }
        }

        public string Suffix { get; private set; }

        /// <summary>
        /// The get instance.
        /// </summary>
        /// <returns></returns>
        public static IInvigilateService GetInstance()
        {
            // Recomputed on each call so that a changed server root reaches an existing instance.
            string invigilateServiceUrl = $"{ConstantsFactory.GetConstants().SERVER_ROOT}{ConstantsFactory.GetConstants().INVIGILATESERVICE_URL}";
            if (null == m_instance)
            {
                // The first creation passes no suffix, so it takes the timeout-and-URL branch, and
                // no proxy is set until a later GetInstance call.
                m_instance = new CInvigilateService(invigilateServiceUrl);
            }
            else
            {
                // Later calls re-point the cached instance and rebuild its proxy from the same
                // URL.
                m_instance.InvigilateService.Url = invigilateServiceUrl;
                m_instance.InvigilateService.Proxy = CConnection.GetInstance().BuildProxy(invigilateServiceUrl);
            }
            return m_instance;
        }

        /// <summary>
        /// The change duration for exam instance.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="examInstanceId">
        /// The exam instance id.
        /// </param>
        /// <param name="durationValue">
        /// The duration value.
        /// </param>
        /// <param name="reason">
        /// The Reason.
        /// </param>
        /// <param name="defaultDuration">The default duration.</param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        /// <exception cref="CCoreException">
        /// </exception>
        public string ModifyDurationForExamInstance(string token, int examInstanceId, int durationValue, string reason, int defaultDuration)
        {
            // These three values never change, so every request carries ReasonId -1 and both flags
            // false whatever the caller passes.
            var attempt = -1;
            var specialRequirementsEnabled = false;
            var strictControlOnDDA = false;
            // When offline, no request is tried and HostNotFound is thrown from the end of the
            // method.
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    // The bound is inclusive, so there are SERVICE_RETRIES + 1 attempts. With
                    // SERVICE_RETRIES 2 and EXPONENTIAL_BACKOFF_GROWTH 500, the failures wait 0,
                    // 500 and 1000 ms, and the last pause comes before giving up.
                    for (int i = 0; i <= ConstantsFactory.GetConstants().SERVICE_RETRIES; ++i)
                    {
                        try
                        {
                            var request = new ModifyDurationRequest
                            {
                                ExamInstanceId = examInstanceId,
                                ReasonId = attempt,
                                AssignedDuration = durationValue,
                                Reason = reason,
                                SpecialRequirementsEnabled = specialRequirementsEnabled,
                                StrictControlOnDDA = strictControlOnDDA,
                                DefaultDuration = defaultDuration
                            };
                            var result = InvigilateService.ModifyDurationForExamInstance(token, request);

                            return result;
                        }
                        catch (Exception ex)
                        {
                            // Every exception from one attempt, web errors included, is absorbed
                            // here so the loop moves to the next attempt.
                            Logger.GetInstance()
                                .LogException(ex, "CInvigilateService.ChangeDurationForExamInstance",
                                    "WebService/CInvigilateService.cs", 119);
                            Thread.Sleep(ConstantsFactory.GetConstants().EXPONENTIAL_BACKOFF_GROWTH * i);
                        }
                    }
                    Logger.GetInstance()
                        .LogCriticalError("Reached max attempts to modify duration for an exam instance.",
                            "CInvigilateService.ChangeDurationForExamInstance", "WebService/CInvigilateService.cs", 122);
                    // Thrown inside the outer try, it passes through the CCoreException clause
                    // below unchanged instead of becoming RemoteMethodInvocationFailed.
                    throw new CCoreException(EErrorCodes.HostNotFound);
                }
                catch (WebException ex)
                {
                    // Reached only by web errors raised outside the per-attempt catch; the
                    // WebException's inner exception is wrapped, not the WebException itself.
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CInvigilateService.ChangeDurationForExamInstance",
                            "WebService/CInvigilateService.cs", 127);
                    throw new CCoreException(ex.InnerException, EErrorCodes.HostNotFound);
                }
                catch (CCoreException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Handles other failures outside an attempt, such as from the constants
                    // lookup, logging or the sleep.
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CInvigilateService.ChangeDurationForExamInstance",
                            "WebService/CInvigilateService.cs", 132);
                    throw new CCoreException(EErrorCodes.RemoteMethodInvocationFailed);
                }
            }
            throw new CCoreException(EErrorCodes.HostNotFound);
        }

        /// <summary>
        /// The store failed upload for exam session.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="examInstanceId">
        /// The exam instance id.
        /// </param>
        /// <param name="examXml">
        /// The exam xml.
        /// </param>
        /// <param name="uploadedDocumentsStructureXml"></param>
        /// <param name="attachedDocuments"></param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        /// <exception cref="CCoreException">
        /// </exception>
        public string StoreFailedUploadForExamSession(
            string token,
            int examInstanceId,
            string examXml,
            string uploadedDocumentsStructureXml = "",
            byte[] attachedDocuments = null)
        {
            // Same offline check, attempt count and pause pattern as
            // ModifyDurationForExamInstance; the first successful result string is returned
            // unchanged.
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    for (int i = 0; i <= ConstantsFactory.GetConstants().SERVICE_RETRIES; ++i)
                    {
                        try
                        {
                            // Optional arguments are forwarded as given, so by default an empty
                            // structure string and a null document array reach the service.
                            return InvigilateService.StoreFailedUploadForExamSession(token, examInstanceId, examXml, uploadedDocumentsStructureXml, attachedDocuments);
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance()
                                .LogException(
                                    ex,
                                    "CInvigilateService.SubmitExamSession",
                                    "WebService/CInvigilateService.cs",
                                    155);
                            Thread.Sleep(ConstantsFactory.GetConstants().EXPONENTIAL_BACKOFF_GROWTH * i);
                        }
                    }
                    Logger.GetInstance()
                        .LogCriticalError(
                            "Reached max attempts to store failed exam session",
                            "CInvigilateService.SubmitExamSession", "WebService/CInvigilateService.cs", 158);
                    throw new CCoreException(EErrorCodes.HostNotFound);
                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CInvigilateService.SubmitExamSession",
                            "WebService/CInvigilateService.cs", 163);
                    throw new CCoreException(ex.InnerException, EErrorCodes.HostNotFound);
                }
                catch (CCoreException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CInvigilateService.SubmitExamSession",
                            "WebService/CInvigilateService.cs", 168);
                    throw new CCoreException(EErrorCodes.RemoteMethodInvocationFailed);
                }
            }
            throw new CCoreException(EErrorCodes.HostNotFound);
        }
    }
}
