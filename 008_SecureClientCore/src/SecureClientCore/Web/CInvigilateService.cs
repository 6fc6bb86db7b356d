/*
 * Wraps the generated invigilation service client in one shared instance whose calls are checked
 * for connectivity, retried, and mapped onto CCoreException codes. GetInstance rebuilds the
 * endpoint from the constants on every call. It creates the shared instance on first use and
 * afterwards pushes the current URL and proxy into it. Both operations take the same path: stop at
 * once when CConnection reports no connection, call the service up to MAX_ATTEMPTS times with
 * growing pauses, then turn what remains into COMMUNICATION_FAILED or GENERIC_ERROR_OCCURED.
 */
using System;
using System.Net;
using System.Threading;

using SecureClientCore.Exceptions;
using SecureClientCore.InvigilateService;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Web
{
    public class CInvigilateService : IInvigilateService
    {
        public string Suffix { get; private set; }
        /// <summary>
        /// Replaceable at run time, since URLs, attempt counts and sleep lengths are read through
        /// it on each use. A new factory changes later calls, but an existing instance keeps the
        /// Timeout it was given when it was built.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// Created by the first GetInstance call and returned by every later one.
        /// </summary>
        private static CInvigilateService m_instance;

        private readonly InvigilateService.InvigilateService InvigilateService;

        public CInvigilateService(string url, string suffix = "")
        {
            Suffix = suffix;
            try
            {
                InvigilateService = new InvigilateService.InvigilateService();
                InvigilateService.Timeout = ConstantsFactory.GetConstants().INVIGILATESERVICE_TIMEOUT;

                InvigilateService.Url = url;

                // The proxy is set only when a suffix is given. GetInstance passes none, so the
                // shared instance starts with the client's default proxy until a later GetInstance
                // call assigns one.
                if (string.IsNullOrEmpty(suffix) == false)
                    InvigilateService.Proxy = CConnection.GetInstance().BuildProxy(url);

                Logger.GetInstance().LogDebugEvent("Invigilate Service Proxy", @"CInvigilateService", "constructor", "Invoked");

            }
            catch (Exception ex)
            {
                // The original exception is logged and replaced by a generic code, so callers see
                // only GENERIC_ERROR_OCCURED and the message survives only in the log.
                Logger.GetInstance().LogCriticalError(ex.Message, @"CInvigilateService", "constructor", "73");
                throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
            }
        }

        public static IInvigilateService GetInstance()
        {
            // The two parts are joined as plain strings with no separator added. Recomputing the
            // URL on each call lets changed constants reach the existing instance.
            var invigilateServiceUrl = ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().INVIGILATESERVICE_URL;
            if (m_instance == null)
            {
                //Create a new instance of InvigilateService with default values from a notional Constants Class
                m_instance = new CInvigilateService(invigilateServiceUrl);
            }
            else
            {
                //Update the URL in case it might have changed since we last made a call to this singleton
                m_instance.InvigilateService.Url = invigilateServiceUrl;
                // Every call after the first builds a fresh proxy to match the current URL.
                m_instance.InvigilateService.Proxy = CConnection.GetInstance().BuildProxy(invigilateServiceUrl);
            }
            return m_instance;
        }

        public string ModifyDurationForExamInstance(string token, int examInstanceId, int durationValue, string reason, int defaultDuration)
        {
            // These three values are fixed and sent unchanged in every duration request; callers
            // cannot set them.
            int reasonId = -1;
            bool specialRequirementsEnabled = false;
            bool strictControlOnDDA = false;

            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    // Attempt i waits i × SLEEP_TIMEOUT after failing, so the pauses grow
                    // linearly. With MAX_ATTEMPTS 3 and SLEEP_TIMEOUT 500 the waits are 500, 1000
                    // and 1500, 3000 in all, before the method gives up. If MAX_ATTEMPTS is below
                    // 1, the service is never called.
                    for (int i = 1; i <= ConstantsFactory.GetConstants().MAX_ATTEMPTS; i++)
                    {
                        try
                        {
                            var durationRequest = new SecureClientCore.InvigilateService.ModifyDurationRequest
                            {
                                ExamInstanceId = examInstanceId,
                                AssignedDuration = durationValue,
                                Reason = reason,
                                ReasonId = reasonId,
                                SpecialRequirementsEnabled = specialRequirementsEnabled,
                                StrictControlOnDDA = strictControlOnDDA,
                                DefaultDuration = defaultDuration
                            };
                            var results = InvigilateService.ModifyDurationForExamInstance(token, durationRequest);
                            return results;
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance().LogException(ex,@"CInvigilateService", "ModifyDurationForExamInstance", "710");

                            // The pause also follows the final failed attempt, so the caller sits
                            // through the full sum before the exception is thrown.
                            Thread.Sleep((int)(i * ConstantsFactory.GetConstants().SLEEP_TIMEOUT));
                        }
                    }
                    // Reached only when every attempt threw or no attempt ran; each individual
                    // failure has already been logged.
                    Logger.GetInstance().LogCriticalError(@"CInvigilateService.ModifyDurationForExamInstance - MAX Reattempts Reached", @"CInvigilateService", "ModifyDurationForExamInstance", "713");
                    throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (WebException wex)
                {
                    Logger.GetInstance().LogCriticalError(wex.Message, "CInvigilateService", "ModifyDurationForExamInstance", "722");

                    throw new CCoreException(wex.InnerException, EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (CCoreException)
                {
                    // Rethrowing unchanged keeps the COMMUNICATION_FAILED raised when attempts run
                    // out. Without this catch, the general handler below would turn it into
                    // GENERIC_ERROR_OCCURED.
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "CInvigilateService", "ModifyDurationForExamInstance", "728");
                    throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
                }

            }
            else
            {
                throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);
            }

        }

        /// <summary>
        /// The optional arguments are forwarded as given. Omitting them sends an empty structure
        /// string and a null attachment array to the service.
        /// </summary>
        public string StoreFailedUploadForExamSession(string token, int examInstanceId, string examXml, string uploadedDocumentsStructureXml = "", byte[] attachedDocuments = null)
        {

            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    for (int i = 1; i <= ConstantsFactory.GetConstants().MAX_ATTEMPTS; i++)
                    {
                        try
                        {
                            var results = InvigilateService.StoreFailedUploadForExamSession(token, examInstanceId, examXml, uploadedDocumentsStructureXml, attachedDocuments);
                            return results;
                        }
                        catch (Exception ex)
                        {
                            Logger.GetInstance().LogException(ex, @"CInvigilateService", "StoreFailedUploadForExamSession", "729");

                            Thread.Sleep((int)(i * ConstantsFactory.GetConstants().SLEEP_TIMEOUT));
                        }
                    }
                    Logger.GetInstance().LogCriticalError(@"CInvigilateService.StoreFailedUploadForExamSession - MAX Reattempts Reached", @"CInvigilateService", "StoreFailedUploadForExamSession", "740");
                    throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (WebException wex)
                {
                    Logger.GetInstance().LogCriticalError(wex.Message, "CInvigilateService", "StoreFailedUploadForExamSession", "747");

                    throw new CCoreException(wex.InnerException, EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (CCoreException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "CInvigilateService", "StoreFailedUploadForExamSession", "753");
                    throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
                }

            }
            else
            {
                throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);
            }
        }
    }
}
