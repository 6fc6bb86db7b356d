/*
 * Tracks whether the client can reach its assessment server and exposes the result as a connection
 * flag. A polling loop runs every configured interval and calls RunConnectionCheck. That call
 * retries a server ping while the network wrapper reports a connection, then stores the outcome in
 * MasterConnection. IsConnected returns true while MasterConnection is set and otherwise asks the
 * network wrapper directly. The single shared instance is created lazily by GetInstance, and
 * Dispose clears IsRunning so the polling loop exits on its next pass.
 */
#region REFERENCES

using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using IxviVex;
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Web;

#endregion

namespace SecureClientCore.Utility
{
    public sealed class CConnection : IDisposable, IConnection
    {
        #region MEMBERS

        private bool _isConnected;
        private readonly INetworkManagerWrapper _networkManagerWrapper;
        private readonly int _timeToWaitBetweenConnectionChecks;
        private readonly int _connectionCheckDefaultTimeout;
        private readonly int _connectionCheckRetries;
        /// <summary>
        /// Holds the shared instance, which is created only on the first GetInstance call.
        /// </summary>
        private static CConnection _instance;
        public bool IsRunning { get; set; }
        /// <summary>
        /// The constructor reads every interval, timeout and retry count through this factory, so
        /// replacing it only has an effect before the first GetInstance call.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        public bool MasterConnection { get; set; } = false;

        private readonly ILogger _logger;

        #endregion MEMBERS

        #region SINGLETON METHODS

        /// <summary>
        ///     The GetInstance method
        /// </summary>
        public static CConnection GetInstance()
        {
            // The first call constructs the instance, and later calls return that same object.
            if (_instance == null)
                _instance = new CConnection();
            return _instance;
        }

        #endregion SINGLETON METHODS

        #region CONSTRUCTORS

        /// <summary>
        ///     Constructor for the CConnection Class
        /// </summary>
        private CConnection()
        {
            _timeToWaitBetweenConnectionChecks =
                ConstantsFactory.GetConstants().TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS;

            _connectionCheckDefaultTimeout = ConstantsFactory.GetConstants().CONNECTION_CHECK_DEFAULT_TIMEOUT;

            // This starts as true so the polling loop runs as soon as it is entered; only Dispose
            // or a caller setting it to false stops it.
            IsRunning = true;

            _logger = Logger.GetInstance();

            MasterConnection = false;

            _networkManagerWrapper = NetworkManagerWrapper.GetInstance();

            _connectionCheckRetries =
                ConstantsFactory.GetConstants().CONNECTION_CHECK_NUMBER_OF_RETRIES;
        }
        #endregion CONSTRUCTORS

        #region LOGIC

        /// <summary>
        /// A successful server check wins; without one, this falls back to the network wrapper's
        /// own status, which may say connected even when the server is unreachable.
        /// </summary>
        public bool IsConnected => MasterConnection ? true : IsConnectedWithoutMasterConnection;

        /// <summary>
        /// Each read queries the wrapper again and stores the answer in _isConnected as a side
        /// effect.
        /// </summary>
        public bool IsConnectedWithoutMasterConnection => _isConnected = _networkManagerWrapper.IsConnected();

        /// <summary>
        /// This does not return until IsRunning becomes false, so it blocks whichever thread calls
        /// it.
        /// </summary>
        public void CheckConnectionStatusThread()
        {
            StartConnectionStatusThread();
        }

        private void StartConnectionStatusThread()
        {
            var stopwatch = new Stopwatch();

            stopwatch.Start();
            long elapsedSinceLastCheck = 0;
            long lastElapsed = 0;
            while (IsRunning)
            {
                // The loop wakes every 100 ms, so a check runs up to about 100 ms after the
                // interval has passed.
                Thread.Sleep(100);
                // Elapsed time is added as the difference since the previous tick. For example,
                // with a 1000 ms interval, about ten ticks add up to 1000, and then the counter
                // resets and a check runs.
                elapsedSinceLastCheck += stopwatch.ElapsedMilliseconds - lastElapsed;
                lastElapsed = stopwatch.ElapsedMilliseconds;
                if (elapsedSinceLastCheck >= _timeToWaitBetweenConnectionChecks)
                {
                    elapsedSinceLastCheck = 0;
                    RunConnectionCheck();
                }
            }
            stopwatch.Stop();
        }

        public void RunConnectionCheck()
        {
            _logger.LogDebugEvent(
                ResStrings.CConnectionLogMessageNetworkConnectionCheck,
                ResStrings.CConnectionLogHeader,
                ResStrings.CConnectionLogCategory,
                493
                );

            // The blocking retry loop decides the result, and the result overwrites both the
            // master flag and the cached network flag.
            var bIsConnected = CheckForServerConnection();
            MasterConnection = bIsConnected;
            _isConnected = bIsConnected;

            _logger.LogDebugEvent(
                ResStrings.CConnectionLogMessageNetworkConnectionStatus +
                IsConnected,
                ResStrings.CConnectionLogHeader,
                ResStrings.CConnectionLogCategory,
                781
                );
        }

        public bool CheckForServerConnection()
        {
            int attempts = 0;

            // The comparison uses <=, so the loop makes one attempt more than the retry count; a
            // count of 2 gives passes 0, 1 and 2.
            while (attempts <= _connectionCheckRetries)
            {
                // When the network reports no connection, the ping and the pause are both skipped,
                // so the remaining attempts are used up almost at once.
                if (IsInternetConnected())
                {
                    try
                    {
                        PingForServer();
                        return true;
                    }
                    catch (WebException webException)
                    {
                        _logger.LogException(
                            webException,
                            ResStrings.CConnectionLogHeader,
                            ResStrings.CConnectionLogCategory,
                            753
                            );

                        // The attempt index is passed so the debug message can include an
                        // estimated total time.
                        LoggingForServerTimeOut(attempts, webException.Message);
                    }
                    catch (Exception exception)
                    {
                        _logger.LogException(
                            exception,
                            ResStrings.CConnectionLogHeader,
                            ResStrings.CConnectionLogCategory,
                            782
                            );
                    }

                    // This 40 ms pause happens only after a failed ping, before the next attempt.
                    Thread.Sleep(40);
                }

                attempts += 1;
            }

            //if our code reaches this place after the while loop. the retry has expired.
            //at this point we can say the server is not connected.
            _logger.LogError(
                ResStrings.CConnectionnLogMessageNotConnectedToAssessmentServer +
                ConstantsFactory.GetConstants().SERVER_ROOT +
                ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL,
                ResStrings.CConnectionLogHeader,
                ResStrings.CConnectionLogCategory,
                325
                );

            return false;
        }

        private void LoggingForServerTimeOut(int attempts, string exceptionMessage)
        {
            var timeStart = DateTime.Now;

            TimeSpan duration = DateTime.Now - timeStart;
            // The estimate is timeout times attempts times two; for example, a timeout of 3000 on
            // attempt 2 gives 12000. Attempt 0 uses the shorter message without a total.
            int totalTime = _connectionCheckDefaultTimeout * attempts * 2;

            string message = attempts == 0
                ? string.Format("Server pinging - {0} : {1} | Exception Message - {2}", duration.Seconds, duration.Milliseconds,
                    exceptionMessage)
                : string.Format(
                    "Server pinging - {0} : {1} | Total: {2} | Exception Message - {3}",
                    duration.Seconds, duration.Milliseconds, totalTime, exceptionMessage);

            _logger.LogDebugEvent(
                message,
                ResStrings.CConnection_RunConnectionStatusCheckOnce,
                ResStrings.CConnection_RunConnectionStatusCheckOnce,
                38
                );
        }

        private void PingForServer()
        {
            CAssessmentServiceWeb.GetInstance().Ping();
        }

        /// <summary>
        /// Makes one ping without first checking the network, and sets MasterConnection from the
        /// result but leaves _isConnected unchanged.
        /// </summary>
        public bool QuicklyCheckForServerConnectionOnce()
        {
            // This value is passed as zero, so LoggingForServerTimeOut picks its short message
            // format.
            int attempts = 0; // for now we only need to attempt once

            bool retval = false;

            try
            {
                PingForServer();
                retval = true;
            }
            catch (WebException webException)
            {
                LoggingForServerTimeOut(attempts, webException.Message);
            }
            catch (Exception exception)
            {
                _logger.LogException(
                    exception,
                    ResStrings.CConnectionLogHeader,
                    ResStrings.CConnectionLogCategory,
                    643
                    );
            }

            MasterConnection = retval;
            return retval;
        }

        public bool IsInternetConnected()
        {
            return _networkManagerWrapper.IsConnected();
        }


        public WebProxy BuildProxy(string serverUrl)
        {
            _logger.LogDebugEvent(
                ResStrings.CProxySettings_BuildProxy_Getting_Proxies_to_build,
                ResStrings.CProxySettings_BuildProxy_Build_Proxy,
                ResStrings.CProxySettings_BuildProxy_Category,
                783
                );

            // A proxy is built only when proxy XML is loaded and the use-proxy flag is true; in
            // every other case an empty WebProxy is returned.
            if (CProxySettings.PROXY_XML != null &&
                CProxySettings.PROXY_USEPROXY == true)
            {
                CWebProxyProvider webproxyProvider = null;
                try
                {
                    // The provider is given the target URL, the proxy XML as text and the stored
                    // password.
                    webproxyProvider =
                        new CWebProxyProvider(serverUrl, CProxySettings.PROXY_XML.OuterXml,
                            CProxySettings.PROXY_ENCRYPTION_PASSWORD);
                }
                catch (Exception exception)
                {
                    _logger.LogException(
                        exception,
                        ResStrings.CProxySettings_BuildProxy_Build_Proxy,
                        ResStrings.CProxySettings_BuildProxy_Category,
                        297
                        );
                }

                try
                {
                    // If construction above failed, the provider is still null, so this access
                    // throws and the catch returns an empty WebProxy.
                    return webproxyProvider.IgnoreConnectionCheckWhenGettingAuthenticatedProxy;
                }
                catch (Exception exception)
                {
                    _logger.LogException(
                        exception,
                        ResStrings.CProxySettings_BuildProxy_Build_Proxy,
                        ResStrings.CProxySettings_BuildProxy_Category,
                        279
                        );
                    return new WebProxy();
                }
            }
            else
            {
                return new WebProxy();
            }
        }
        #endregion LOGIC

        #region DISPOSE METHODS

        /// <summary>
        /// Clearing IsRunning ends the polling loop after its current sleep or check, and then the
        /// network wrapper is released.
        /// </summary>
        public void Dispose()
        {
            IsRunning = false;
            _networkManagerWrapper.Dispose();
        }

        #endregion
    }
}
