using System;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Network manager to detect the internet network changes
    /// </summary>
    internal class NetworkManager : NETWORKLIST.INetworkListManagerEvents
    {
        /// <summary>
        /// Event handler which fires when there will be a network connection change
        /// </summary>
        public event EventHandler<string> ConnectivityChangesEvent;

        /// <summary>
        /// Machine is disconnected to internet.
        /// </summary>
        private const string DisconnectedInternet = "The machine is disconnected from internet";
        private const string ConnectedInternet = "The machine is connected to internet";

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkManager" /> class.
        /// </summary>
        public NetworkManager()
        {
            // The empty handler keeps the event non-null, so raising it needs no null check.
            ConnectivityChangesEvent += (object sender, string e) => { };
        }

        /// <summary>
        /// Connectivity changes event handler
        /// </summary>
        /// <param name="connectivity"> The updated internet connection state </param>
        public void ConnectivityChanged(NETWORKLIST.NLM_CONNECTIVITY connectivity)
        {
            string connectionState = string.Empty;

            // The starting value is overwritten here. Any state other than fully disconnected
            // starts as null, meaning nothing is reported.
            connectionState = connectivity == NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED ? DisconnectedInternet : null;
            // Local-network connectivity on IPv4 or IPv6 is also reported as connected to the
            // internet, as is internet connectivity. This overrides the disconnected text.
            if (((connectivity & (NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET | NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET)) != 0) || ((connectivity & (NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK | NETWORKLIST.NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_LOCALNETWORK)) != 0))
            {
                connectionState = ConnectedInternet;
            }

            // States with neither disconnection nor any internet or local-network bit raise no
            // event.
            if (!string.IsNullOrEmpty(connectionState))
            {
                ConnectivityChangesEvent(this, connectionState);
            }
        }
    }
}
