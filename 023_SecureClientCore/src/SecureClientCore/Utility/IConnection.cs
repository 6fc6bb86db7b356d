/*
 * Checks server and internet connectivity and builds a proxy for a server URL. Dispose is declared
 * without IDisposable, so a using statement cannot wrap it.
 */
using System.Net;

namespace SecureClientCore.Utility
{
    public interface IConnection
    {
        bool IsConnected { get; }

        bool IsConnectedWithoutMasterConnection { get; }

        void CheckConnectionStatusThread();

        void RunConnectionCheck();

        bool QuicklyCheckForServerConnectionOnce();

        bool CheckForServerConnection();

        bool IsInternetConnected();

        WebProxy BuildProxy(string serverUrl);

        void Dispose();
    }
}
