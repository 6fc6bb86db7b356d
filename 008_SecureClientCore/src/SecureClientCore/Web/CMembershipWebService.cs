/*
 * Wraps the generated membership service client behind a shared instance that GetInstance keeps
 * pointed at the current endpoint. Every operation checks CConnection first, calls the service
 * exactly once with no retry, and returns its string result as is. Failures reach callers only as
 * CCoreException, each logged as a critical error first. A WebException becomes
 * COMMUNICATION_FAILED carrying its inner exception, and anything else becomes
 * GENERIC_ERROR_OCCURED.
 */
using System;
using System.Net;
using SecureClientCore.Exceptions;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.MembershipService;

namespace SecureClientCore.Web
{
    public sealed class CMembershipWebService : IMembershipService
    {
        public string Suffix { get; private set; }
        /// <summary>
        /// Internal and writable so that GetInstance can repoint the Url and Proxy of the shared
        /// instance after construction.
        /// </summary>
        internal MembershipService.MembershipService MembershipService;
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        private static CMembershipWebService m_instance;
        public CMembershipWebService(string url, string suffix = "")
        {
            Suffix = suffix;
            try
            {
                MembershipService = new MembershipService.MembershipService();

                // The proxy is always built here, whatever the suffix, unlike the invigilate
                // wrapper, which builds it only for a non-empty suffix.
                MembershipService.Proxy = CConnection.GetInstance().BuildProxy(url);

                MembershipService.Timeout = ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_TIMEOUT;
                MembershipService.Url = url;

                Logger.GetInstance().LogDebugEvent("Membership Service Proxy", @"CMembershipWebService", "constructor", "Invoked");
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, @"CMembershipWebService", "constructor", "150");
                // Any construction failure, including one from building the proxy, reaches callers
                // only as GENERIC_ERROR_OCCURED.
                throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
            }
        }


        public static IMembershipService GetInstance()
        {
            var membershipServiceUrl = ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_URL;

            if (m_instance == null)
            {
                //Create a new instance of MembershipService with default values from a notional Constants Class
                m_instance = new CMembershipWebService(membershipServiceUrl);
            }

            //Update the URL in case it might have changed since we last made a call to this singleton
            m_instance.MembershipService.Url = membershipServiceUrl;
            // This also runs right after the constructor, so on the first call the URL and proxy
            // are set twice. On later calls it picks up a changed SERVER_ROOT or
            // MEMBERSHIPSERVICE_URL.
            m_instance.MembershipService.Proxy = CConnection.GetInstance().BuildProxy(membershipServiceUrl);

            return m_instance;
        }


        /// <summary>
        /// Credentials go to the service as given, and the returned string is passed back without
        /// inspection, so interpreting it is left to the caller.
        /// </summary>
        public string ValidateUser(string userName, string password)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    var result = MembershipService.ValidateUser(userName, password);
                    return result;
                }
                catch (WebException ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "CMembershipWebService", "ValidateUser", "181");
                    // Only the inner exception is kept, so the WebException's own message reaches
                    // anyone only through the log.
                    throw new CCoreException(ex.InnerException, EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "CMembershipWebService", "ValidateUser", "186");
                    throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
                }

            }
            else
            {
                // When offline, the method throws at once without contacting the service or
                // writing a log entry.
                throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);  
            }
        }

        public string GetAllPermissionsForToken(string token)
        {

            if (CConnection.GetInstance().IsConnected )
            {
                try
                {
                    var results = MembershipService.GetAllPermissionsForToken(token);
                    return results;
                }
                catch (WebException wex)
                {
                    Logger.GetInstance().LogCriticalError(wex.Message, "CMembershipWebService", "GetAllPermissionsForToken", "218");
                    throw new CCoreException(wex.InnerException, EErrorCodes.COMMUNICATION_FAILED);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance().LogCriticalError(ex.Message, "CMembershipWebService", "GetAllPermissionsForToken", "224");
                    throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
                }
            }
            else
            {
                throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);
            }
        }

        public string GetOfflineDistributionSettingForToken(string token)
        {
            // Applies the same connectivity rule as the other methods, written as an early exit
            // instead of an if/else.
            if (!CConnection.GetInstance().IsConnected)
                throw new CCoreException(EErrorCodes.COMMUNICATION_FAILED);

            try
            {
                var results = MembershipService.GetOfflineDistributionSettingForToken(token);
                return results;
            }
            catch (WebException wex)
            {
                Logger.GetInstance().LogCriticalError(wex.Message, "CMembershipWebService", "GetAllPermissionsForToken", "218");
                throw new CCoreException(wex.InnerException, EErrorCodes.COMMUNICATION_FAILED);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message, "CMembershipWebService", "GetAllPermissionsForToken", "224");
                throw new CCoreException(EErrorCodes.GENERIC_ERROR_OCCURED);
            }
        }

    }
}
