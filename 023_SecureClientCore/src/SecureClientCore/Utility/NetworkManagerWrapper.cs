/*
 * Wraps the Windows network list manager as one shared instance that reports whether the machine
 * is connected and logs connectivity changes. The constructor registers a NetworkManager as the
 * COM event sink, and LogConnectivityChangesEvent writes its messages to the logger. Dispose
 * removes the sink and clears the shared instance, so a later GetInstance builds a fresh wrapper.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using NETWORKLIST;
using SecureClientCore.Logging;
using SecureClient.Common;

namespace SecureClientCore.Utility
{
    public class NetworkManagerWrapper : INetworkManagerWrapper, IDisposable
    {
        private static INetworkManagerWrapper _instance;
        private readonly ILogger _logger;
        private NetworkManager _networkManager;
        private IConnectionPoint _connectionPoint;
        private INetworkListManager _networkListManager;
        private readonly object _initLock;
        private bool _isInitialized;
        /// <summary>
        /// The registration token returned by Advise; Unadvise needs this same value to remove the
        /// sink.
        /// </summary>
        private int _cookie;
        private bool _disposed;
        
        private NetworkManagerWrapper()
        {
            _initLock = new object();
            lock (_initLock)
            {
                _networkManager = new NetworkManager();
                _networkManager.ConnectivityChangesEvent += LogConnectivityChangesEvent;
                _networkListManager = new NetworkListManager();
                _cookie = 0;
                // The sink must exist before InitEvents runs, because InitEvents hands
                // _networkManager to the connection point.
                InitEvents();
                _logger = SecureClientCore.Logging.Logger.GetInstance();
                _isInitialized = true;
            }
        }
        
        public static INetworkManagerWrapper GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NetworkManagerWrapper();
            }

            return _instance;
        }

        public bool IsConnected()
        {
            lock (_initLock)
            {
                // While uninitialized, including after Dispose, connectivity is unknown, and the
                // method reports connected rather than offline.
                if (!_isInitialized || _networkListManager == null)
                {
                    _logger?.LogDebugEvent("WindowOs.Net.Stats", "InternetStatus",
                        "Unable to determine Internet status as NetworkManager needs to be initialized", 101);
                    return true;
                }

                return _networkListManager.IsConnected;
            }
        }

        public void Dispose() {
            lock (_initLock) {
                if (!_disposed) {
                    DisposeInternal();
                }
            }
        }

        private void InitEvents()
        {
            // This is the usual COM connection point lookup: the manager is cast to its container
            // interface and asked for the point that matches the events interface GUID.
            var connectionPointContainer = (IConnectionPointContainer)_networkListManager;
            var eventGuid = typeof(INetworkListManagerEvents).GUID;
            connectionPointContainer.FindConnectionPoint(ref eventGuid, out _connectionPoint);
            _connectionPoint.Advise(_networkManager, out _cookie);
        }

        private void DisposeInternal()
        {
            _connectionPoint.Unadvise(_cookie);
            _isInitialized = false;
            _networkListManager = null;
            _connectionPoint = null;
            _networkManager.ConnectivityChangesEvent -= LogConnectivityChangesEvent;
            _networkManager = null;
            // Clearing the static field lets GetInstance create a new wrapper instead of returning
            // this disposed one.
            _instance = null;
            _disposed = true;
        }

        private void LogConnectivityChangesEvent(object sender, string message)
        {
            _logger.LogEvent(message, "WindowOS.Net.Stats", "NetworkStatus", 10);
        }
    }
}
