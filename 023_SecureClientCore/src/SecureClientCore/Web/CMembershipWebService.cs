/*
 * Wraps the generated membership web-service proxy behind IMembershipService, adding a shared
 * instance, an online check and error translation. GetInstance builds the URL from SERVER_ROOT and
 * MEMBERSHIPSERVICE_URL and resets the shared instance's URL and proxy on every call. Each remote
 * method makes one attempt with no retry. Offline gives HostNotFound, a WebException gives
 * HostNotFound wrapping its inner exception, and any other failure gives
 * RemoteMethodInvocationFailed.
 */
namespace SecureClientCore.Web
{
    using System;
    using System.Net;
    using System.Threading;
    using SecureClientCore.Logging;
    using SecureClientCore.MembershipService;
    using SecureClientCore.Utility;

    /// <summary>
    /// The c membership web service.
    /// </summary>
    public sealed class CMembershipWebService : IMembershipService
    {
        #region Fields

        /// <summary>
        /// The constants factory.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The m_instance.
        /// </summary>
        private static CMembershipWebService m_instance;

        /// <summary>
        /// The membership service.
        /// </summary>
        internal MembershipService MembershipService;

        #endregion

        #region Constructors and Destructors

        public CMembershipWebService(string url, string suffix = "")
        {
            Suffix = suffix;
            try
            {
                // The suffix plays no part in setup here: URL, proxy and timeout are always
                // assigned, and the suffix is only stored.
                MembershipService = new MembershipService();
                MembershipService.Url = url;
                MembershipService.Proxy = CConnection.GetInstance().BuildProxy(url);
                Logger.GetInstance()
                    .LogDebugEvent("MembershipService Created.", "CMembershipWebService.ctor",
                        "WebService/CMembershipWebService.cs", 57);
                // Timeout is set after the debug log, so a failure here still reaches the catch
                // below and ends as WebServiceFailed even though creation was already logged.
                MembershipService.Timeout = ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_TIMEOUT;
            }
            catch (Exception ex)
            {
                Logger.GetInstance()
                    .LogCriticalError(ex.Message, "CMembershipWebService.ctor",
                        "WebService/CMembershipWebService.cs", 64);
                throw new CCoreException(EErrorCodes.WebServiceFailed);
            }
        }
        #endregion

        public string Suffix { get; private set; }

        public static IMembershipService GetInstance()
        {
            string membershipServiceUrl = $"{ConstantsFactory.GetConstants().SERVER_ROOT}{ConstantsFactory.GetConstants().MEMBERSHIPSERVICE_URL}";
            if (null == m_instance)
            {
                m_instance = new CMembershipWebService(membershipServiceUrl);
            }
            // Assigned even right after construction, which repeats the constructor's setup; for
            // an existing instance it picks up a changed server root or proxy configuration.
            m_instance.MembershipService.Url = membershipServiceUrl;
            m_instance.MembershipService.Proxy = CConnection.GetInstance().BuildProxy(membershipServiceUrl);
            return m_instance;
        }

        public string ValidateUser(string userName, string password)
        {
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    // A single attempt; the service's string is returned as given.
                    return MembershipService.ValidateUser(userName, password);
                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.ValidateUser",
                            "WebService/CMembershipService.cs", 95);
                    // Only the inner exception is carried forward, and it can be null when the
                    // WebException has none.
                    throw new CCoreException(ex.InnerException, EErrorCodes.HostNotFound);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.ValidateUser",
                            "WebService/CMembershipService.cs", 100);
                    // Any other exception, including a CCoreException, is logged by message and
                    // replaced by RemoteMethodInvocationFailed.
                    throw new CCoreException(EErrorCodes.RemoteMethodInvocationFailed);
                }
            }
            throw new CCoreException(EErrorCodes.HostNotFound);
        }

        public string GetAllPermissionsForToken(string token)
        {
            // Same single-attempt pattern and error mapping as ValidateUser.
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    return MembershipService.GetAllPermissionsForToken(token);
                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.GetAllPermissionsForToken",
                            "WebService/CMembershipService.cs", 136);
                    throw new CCoreException(ex.InnerException, EErrorCodes.HostNotFound);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.GetAllPermissionsForToken",
                            "WebService/CMembershipService.cs", 141);
                    throw new CCoreException(EErrorCodes.RemoteMethodInvocationFailed);
                }
            }
            throw new CCoreException(EErrorCodes.HostNotFound);
        }

        public string GetOfflineDistributionSettingForToken(string token)
        {
            // Same pattern again; only the proxy method called differs.
            if (CConnection.GetInstance().IsConnected)
            {
                try
                {
                    return MembershipService.GetOfflineDistributionSettingForToken(token);
                }
                catch (WebException ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.GetOfflineDistributionSettingForToken",
                            "WebService/CMembershipService.cs", 165);
                    throw new CCoreException(ex.InnerException, EErrorCodes.HostNotFound);
                }
                catch (Exception ex)
                {
                    Logger.GetInstance()
                        .LogCriticalError(ex.Message, "CBaseMarkerService.GetOfflineDistributionSettingForToken",
                            "WebService/CMembershipService.cs", 170);
                    throw new CCoreException(EErrorCodes.RemoteMethodInvocationFailed);
                }
            }
            throw new CCoreException(EErrorCodes.HostNotFound);
        }

    }
}
