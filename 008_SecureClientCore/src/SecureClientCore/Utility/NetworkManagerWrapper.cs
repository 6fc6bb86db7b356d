/*
 * Tracks network connectivity through the Windows Network List Manager COM object, shared through
 * a lazily created single instance. The constructor creates that COM object from its CLSID and
 * registers a NetworkManager as the sink on its event connection point. Each connectivity-change
 * string the sink raises is then logged. IsConnected and Dispose share one lock. Dispose cancels
 * the registration with the stored cookie, drops the COM references and clears the shared
 * instance, so a later GetInstance call builds a fresh wrapper.
 */
using NETWORKLIST;
using SecureClient.Common;
using SecureClientCore.Logging;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SecureClientCore.Utility
{
    public class NetworkManagerWrapper : INetworkManagerWrapper, IDisposable
    {
        private static INetworkManagerWrapper _instance;

        private readonly ILogger _logger;
        private readonly object _initLock = new object();

        private NetworkManager _networkManager;
        private IConnectionPoint _connectionPoint;
        private NetworkListManager _networkListManager;
        private bool _isInitialized;
        private int _cookie;
        private bool _disposed;

        private NetworkManagerWrapper()
        {
            lock (_initLock)
            {
                _logger = Logger.GetInstance();
                _networkManager = new NetworkManager();
                _networkManager.ConnectivityChangesEvent += LogConnectivityChanges;
                _networkListManager = (NetworkListManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(@"{DCB00C01-570F-4A9B-8D69-199FDBA5723B}")));
                _cookie = 0;
                // Must run after both objects exist, because _networkManager is the sink passed to
                // Advise.
                AdviseForNetworkListManager();
                _isInitialized = true;
            }
        }

        public static INetworkManagerWrapper GetInstance()
        {
            if (_instance == null)
                _instance = new NetworkManagerWrapper();
            return _instance;
        }

        public bool IsConnected()
        {
            lock (_initLock)
            {
                if (!_isInitialized || _networkListManager == null)
                {
                    _logger?.LogDebugEvent(nameof(NetworkManagerWrapper), nameof(IsConnected), "_isInitialized flag is set to false or NetworkListManager is null!", false);
                    // When nothing is set up, the result is "connected", not "disconnected".
                    return true;
                }
                return _networkListManager.IsConnected;
            }
        }

        public void Dispose()
        {
            lock (_initLock)
            {
                if (_disposed) return;

                // Runs before the references are cleared, because it needs _connectionPoint and
                // the _cookie that Advise returned.
                UnAdviseForNetworkListManager();
                _networkManager.ConnectivityChangesEvent -= LogConnectivityChanges;
                _connectionPoint = null;
                _networkManager = null;
                _networkListManager = null;
                _isInitialized = false;
                // Clearing the shared instance lets GetInstance construct a new wrapper after
                // disposal.
                _instance = null;
                _disposed = true;
            }
        }

        private void AdviseForNetworkListManager()
        {
            var cpc = (IConnectionPointContainer)_networkListManager;
            var sinkId = typeof(INetworkListManagerEvents).GUID;
            // Looks up the connection point for the Network List Manager events interface by its
            // GUID.
            cpc.FindConnectionPoint(ref sinkId, out _connectionPoint);
            _connectionPoint.Advise(_networkManager, out _cookie);
        }

        private void UnAdviseForNetworkListManager()
        {
            _connectionPoint.Unadvise(_cookie);
        }

        private void LogConnectivityChanges(object sender, string e) => _logger.LogEvent(e, nameof(INetworkManagerWrapper), nameof(IsConnected), true);
    }
}
