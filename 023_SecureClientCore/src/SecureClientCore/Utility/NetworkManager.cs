/*
 * Receives connectivity callbacks from the Windows network list manager and turns them into text
 * messages raised through ConnectivityChangesEvent.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using NETWORKLIST;

namespace SecureClientCore.Utility
{
    internal class NetworkManager : INetworkListManagerEvents
    {
        public event EventHandler<string> ConnectivityChangesEvent;

        private const string DisconnectedInternet = "The machine is disconnected from internet";
        private const string ConnectedInternet = "The machine is connected to internet";

        public NetworkManager()
        {
            // An empty handler keeps the event non-null, so raising it needs no null check.
            ConnectivityChangesEvent += (sender, eventMessage) => { };
        }

        public void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity)
        {
            var resultMessage = string.Empty;
            if (newConnectivity == NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED)
            {
                resultMessage = DisconnectedInternet;
            }

            // Checked after the disconnected case. A change with only local or subnet connectivity
            // leaves the message empty and raises no event.
            if (newConnectivity.HasFlag(NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET) ||
                newConnectivity.HasFlag(NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_INTERNET))
            {
                resultMessage = ConnectedInternet;
            }

            if (!string.IsNullOrEmpty(resultMessage))
            {
                ConnectivityChangesEvent(this, resultMessage);
            }
        }
    }
}
