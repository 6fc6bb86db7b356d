/*
 * Tracks whether the client can reach its server, through one shared instance. A background loop
 * calls RunConnectionCheck at a fixed interval. That check pings the assessment service up to a
 * configured number of times, pinging only while the network wrapper reports a connection, and
 * stores the outcome in MasterConnection. IsConnected trusts MasterConnection when it is true and
 * otherwise falls back to the network wrapper's state. The same object also builds web proxies
 * from the stored proxy settings and holds the queue sender and server communicator that other
 * code sets.
 */
using IxviVex;
using SecureClient.Common;
using SecureClientCore.Logging;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using SecureClientCore.Web;

namespace SecureClientCore.Utility
{
    public sealed class CConnection : IDisposable, IConnection
    {
        public bool IsRunning { get; set; }
        /// <summary>
        /// Set from the last server ping; while it is true, IsConnected never asks the network
        /// wrapper.
        /// </summary>
        public bool MasterConnection { get; set; }

        private bool _isConnected;


        private readonly INetworkManagerWrapper _networkManagerWrapper;

        /// <summary>
        /// Milliseconds that CheckConnectionStatusThread lets pass between checks. These three
        /// fields read the static ConstantsFactory, which is already initialised before any
        /// instance is built.
        /// </summary>
        private readonly int _timeToWaitBetweenConnectionChecks = ConstantsFactory.GetConstants().TIME_TO_WAIT_FOR_CONNECTION_CHECK_IN_MILLISECONDS;
        private readonly int _connectionCheckDefaultTimeout = ConstantsFactory.GetConstants().CONNECTION_CHECK_DEFAULT_TIMEOUT;
        private readonly int _connectionCheckRetries = ConstantsFactory.GetConstants().CONNECTION_CHECK_NUMBER_OF_RETRIES;

        private static CConnection _instance;
        private readonly ILogger _logger;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static CConnection GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CConnection();
            }

            return _instance;
        }
        
        /// <summary>
        /// MasterConnection starts false so IsConnected defers to the network wrapper until a
        /// server check succeeds, and IsRunning starts true so the status loop can run.
        /// </summary>
        private CConnection()
        {
            MasterConnection = false;
            IsRunning = true;
    
            _networkManagerWrapper = NetworkManagerWrapper.GetInstance();
            _logger = Logger.GetInstance();
        }

        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        public bool IsConnected => !MasterConnection ? IsConnectedWithoutMasterConnection : true;
        /// <summary>
        /// Each read queries the network wrapper and also overwrites _isConnected with the answer.
        /// </summary>
        public bool IsConnectedWithoutMasterConnection => _isConnected = _networkManagerWrapper.IsConnected();


        /// <summary>
        /// Blocks the calling thread, waking every 15 ms, until IsRunning turns false, for example
        /// through Dispose.
        /// </summary>
        public void CheckConnectionStatusThread()
        {
            var iterationSpeed = new Stopwatch();
            long iterationMilliseconds = 0;
            long lastSeenElapsedMilliseconds = 0;

            iterationSpeed.Start();

            while (IsRunning)
            {
                Thread.Sleep(15);

                // Adds only the time since the previous wake-up, so with a 1000 ms interval a
                // check runs after roughly 67 wake-ups and the sum then restarts at zero. Time
                // spent inside RunConnectionCheck counts toward the next interval, because
                // lastSeenElapsedMilliseconds was taken before the check.
                iterationMilliseconds += iterationSpeed.ElapsedMilliseconds - lastSeenElapsedMilliseconds;
                lastSeenElapsedMilliseconds = iterationSpeed.ElapsedMilliseconds;

                if (iterationMilliseconds >= _timeToWaitBetweenConnectionChecks)
                {
                    RunConnectionCheck();
                    iterationMilliseconds = 0;
                }
            }
            iterationSpeed.Stop();
        }

        public void RunConnectionCheck()
        {
            _logger.LogDebugEvent("Beginning Check" , "CConnection", "RunConnectionCheck", 307);

            MasterConnection = CheckForServerConnection();

            _isConnected = MasterConnection;

            // After a successful ping this logs true; after a failed one it logs the network
            // wrapper's state, which need not be false.
            _logger.LogDebugEvent("IsConnected: " +  IsConnected.ToString(), "CConnection" , "RunConnectionCheck", 340);
        }

        public bool CheckForServerConnection()
        {
            // Attempts count from 1, so a retry setting of 3 allows three pings, and a setting of
            // 0 or less skips the loop and reports failure.
            var count = 1;

            while (count <= _connectionCheckRetries)
            {
                // With no network, an attempt is used up without pinging or sleeping, so an
                // offline client fails quickly.
                if (IsInternetConnected())
                {
                    try
                    {
                        IAssessmentService assessmentServiceWeb = CAssessmentServiceWeb.GetInstance();

                        assessmentServiceWeb.Ping();

                        return true;

                    }
                    catch (WebException e)
                    {
                        _logger.LogException(e, "Connectivity" , "CheckForServerConnection", 876);
                        DebugInfo(count, e.Message);

                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Connectivity", "CheckForServerConnection", 899);
                    }
                    // Short pause after a failed ping before the next attempt; a successful ping
                    // has already returned.
                    Thread.Sleep(68);
                }

                count++;
            }

            _logger.LogError("Could not connect to the server : " + ConstantsFactory.GetConstants().SERVER_ROOT + ConstantsFactory.GetConstants().ASSESSMENTSERVICE_URL, "Connectivity" , "CheckForServerConnection",  475 );
            return false;
        }

        private void DebugInfo(int count, string message)
        {

            DateTime now = DateTime.Now;
            // For example, a default timeout of 5 and a count of 2 give 20 as the reported
            // maximum.
            var timeToConn = _connectionCheckDefaultTimeout * count * 2;


            TimeSpan time = DateTime.Now - now;
            // A count of 0, as passed by QuicklyCheckForServerConnectionOnce, selects the shorter
            // message without the timeout figure.
            var logEvent = count != 0 ?
                string.Format("It took {0}.{1} seconds to get a response from the server on the Configuration File attempt, with a max timeout of {2} seconds, with error message:{3}", time.Seconds, time.Milliseconds, timeToConn, message) :
                string.Format("It took {0}.{1}to get a response from the server, with message {2}", time.Seconds, time.Milliseconds, message);
            _logger.LogDebugEvent(logEvent, "CConnection", "DebugInfo", 432);
        }

        /// <summary>
        /// Catches nothing, so a failed ping reaches the caller as an exception.
        /// </summary>
        private void PingSilverlight()
        {


            IAssessmentService assessmentServiceWeb = CAssessmentServiceWeb.GetInstance();

            assessmentServiceWeb.Ping();

        }


        /// <summary>
        /// Makes one ping with no network check and no retry. The result replaces MasterConnection,
        /// so a failure here also makes IsConnected fall back to the network wrapper.
        /// </summary>
        public bool QuicklyCheckForServerConnectionOnce()
        {
            var isConnected = false;
            var count = 0;
            try
            {
                PingSilverlight();
                isConnected = true;
            }
            catch (WebException e)
            {
                DebugInfo(count, e.Message);
            }
            catch (Exception e)
            {
                _logger.LogException(e, "Connectivity" , "QuicklyCheckForServerConnectionOnce", 230);
            }
            MasterConnection = isConnected;
            return isConnected;
        }

        public bool IsInternetConnected()
        {
            return _networkManagerWrapper.IsConnected();
        }


        public WebProxy BuildProxy(string serverUrl)
        {
            SecureClient.Common.ILogger logger = Logger.GetInstance();

            logger.LogDebugEvent("Build proxy is being called", "CConnection" , "IsConnectivitySettingExists",  98);

            // Without proxy XML, or with proxies turned off, this returns a default WebProxy and
            // builds no provider.
            if (CProxySettings.PROXY_XML == null || !CProxySettings.PROXY_USEPROXY)
            {
                return new WebProxy();
            }

            CWebProxyProvider webProxyProvider = null;

            try
            {
                // If this constructor throws, the exception is logged and the provider stays null,
                // so the read below throws and its catch returns a default WebProxy.
                webProxyProvider = new CWebProxyProvider(serverUrl, CProxySettings.PROXY_XML.OuterXml, CProxySettings.PROXY_ENCRYPTION_PASSWORD);
            }
            catch (Exception e)
            {
                logger.LogException(e, "CConnection", "IsConnectivitySettingExists",  449);
            }

            try
            {
                return webProxyProvider.IgnoreConnectionCheckWhenGettingAuthenticatedProxy;
            }
            catch (Exception e)
            {
                logger.LogException(e, "CConnection", "IsConnectivitySettingExists",  234);
                return new WebProxy();
            }
        }


        /// <summary>
        /// The sender of queued data to the server and the listener for the server, where one runs; they are
        /// stopped with the connection.
        /// </summary>
        public IDataQueueSender DataQueueSender { get; set; }

        /// <summary>
        /// Set by other code like DataQueueSender; the two getters below only return these
        /// properties.
        /// </summary>
        public ICommonServerCommunicator CommonServerCommunicator { get; set; }

        public IDataQueueSender GetDataQueueSender()
        {
            return DataQueueSender;
        }

        public ICommonServerCommunicator GetCommonServerCommunicator()
        {
            return CommonServerCommunicator;
        }

        public void Dispose()
        {
            // Clearing IsRunning lets CheckConnectionStatusThread leave its loop after its current
            // wake-up.
            IsRunning = false;
            _networkManagerWrapper.Dispose();
        }
    }
}
