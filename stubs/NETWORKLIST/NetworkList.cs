// Stand-in for the NETWORKLIST COM interop assembly (the Windows Network List Manager type library, as
// tlbimp imports it), written from the callers in 023 SecureClientCore/Utility/NetworkManager*.cs.
// The interfaces are declared as on Windows. NetworkListManagerClass hands on to the real Network List
// Manager where there is one (COM on Windows); where there is none (Mono on Linux has no COM) it answers
// from System.Net.NetworkInformation and raises ConnectivityChanged when the network comes or goes.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NETWORKLIST
{
    [Flags]
    public enum NLM_CONNECTIVITY
    {
        NLM_CONNECTIVITY_DISCONNECTED = 0,
        NLM_CONNECTIVITY_IPV4_NOTRAFFIC = 0x1,
        NLM_CONNECTIVITY_IPV6_NOTRAFFIC = 0x2,
        NLM_CONNECTIVITY_IPV4_SUBNET = 0x10,
        NLM_CONNECTIVITY_IPV4_LOCALNETWORK = 0x20,
        NLM_CONNECTIVITY_IPV4_INTERNET = 0x40,
        NLM_CONNECTIVITY_IPV6_SUBNET = 0x100,
        NLM_CONNECTIVITY_IPV6_LOCALNETWORK = 0x200,
        NLM_CONNECTIVITY_IPV6_INTERNET = 0x400
    }

    [ComImport]
    [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetworkListManager
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetNetworks([In] int Flags);

        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetNetwork([In] Guid gdNetworkId);

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetNetworkConnections();

        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetNetworkConnection([In] Guid gdNetworkConnectionId);

        [DispId(5)]
        bool IsConnectedToInternet { get; }

        [DispId(6)]
        bool IsConnected { get; }

        [DispId(7)]
        NLM_CONNECTIVITY GetConnectivity();
    }

    [ComImport]
    [Guid("DCB00001-570F-4A9B-8D69-199FDBA5723B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INetworkListManagerEvents
    {
        void ConnectivityChanged([In] NLM_CONNECTIVITY newConnectivity);
    }

    [ComImport]
    [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    [CoClass(typeof(NetworkListManagerClass))]
    public interface NetworkListManager : INetworkListManager
    {
    }

    [Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")]
    [ClassInterface(ClassInterfaceType.None)]
    public class NetworkListManagerClass : NetworkListManager, IConnectionPointContainer
    {
        private readonly INetworkListManager _system;
        private readonly IConnectionPointContainer _systemConnectionPoints;
        private readonly ConnectivityEvents _events;

        public NetworkListManagerClass()
        {
            // Only Windows has COM (under Mono a failed COM activation aborts the runtime, so it is not tried).
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                object manager = Activator.CreateInstance(Type.GetTypeFromCLSID(typeof(NetworkListManagerClass).GUID, true));
                _system = (INetworkListManager)manager;
                _systemConnectionPoints = (IConnectionPointContainer)manager;
            }
            else
            {
                _events = new ConnectivityEvents(this);
            }
        }

        public bool IsConnectedToInternet => _system?.IsConnectedToInternet ?? NetworkInterface.GetIsNetworkAvailable();

        public bool IsConnected => _system?.IsConnected ?? NetworkInterface.GetIsNetworkAvailable();

        public NLM_CONNECTIVITY GetConnectivity()
        {
            if (_system != null)
            {
                return _system.GetConnectivity();
            }

            return NetworkInterface.GetIsNetworkAvailable()
                ? NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_LOCALNETWORK | NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_INTERNET
                : NLM_CONNECTIVITY.NLM_CONNECTIVITY_DISCONNECTED;
        }

        public object GetNetworks(int Flags) => SystemManager.GetNetworks(Flags);

        public object GetNetwork(Guid gdNetworkId) => SystemManager.GetNetwork(gdNetworkId);

        public object GetNetworkConnections() => SystemManager.GetNetworkConnections();

        public object GetNetworkConnection(Guid gdNetworkConnectionId) => SystemManager.GetNetworkConnection(gdNetworkConnectionId);

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            if (_systemConnectionPoints == null)
            {
                throw new NotSupportedException("The network list has no connection point enumeration here.");
            }

            _systemConnectionPoints.EnumConnectionPoints(out ppEnum);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (_systemConnectionPoints != null)
            {
                _systemConnectionPoints.FindConnectionPoint(ref riid, out ppCP);
                return;
            }

            if (riid != typeof(INetworkListManagerEvents).GUID)
            {
                throw new ArgumentException("No connection point for " + riid, nameof(riid));
            }

            ppCP = _events;
        }

        private INetworkListManager SystemManager =>
            _system ?? throw new NotSupportedException("The list of networks needs the Windows Network List Manager.");

        /// <summary>The ConnectivityChanged sinks, called when the network becomes available or unavailable.</summary>
        private sealed class ConnectivityEvents : IConnectionPoint
        {
            private readonly NetworkListManagerClass _owner;
            private readonly Dictionary<int, INetworkListManagerEvents> _sinks = new Dictionary<int, INetworkListManagerEvents>();
            private int _lastCookie;

            public ConnectivityEvents(NetworkListManagerClass owner)
            {
                _owner = owner;
                NetworkChange.NetworkAvailabilityChanged += (sender, e) => Raise();
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                pIID = typeof(INetworkListManagerEvents).GUID;
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                ppCPC = _owner;
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                lock (_sinks)
                {
                    pdwCookie = ++_lastCookie;
                    _sinks.Add(pdwCookie, (INetworkListManagerEvents)pUnkSink);
                }
            }

            public void Unadvise(int dwCookie)
            {
                lock (_sinks)
                {
                    _sinks.Remove(dwCookie);
                }
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotSupportedException("The connectivity sinks are not enumerated here.");
            }

            private void Raise()
            {
                INetworkListManagerEvents[] sinks;
                lock (_sinks)
                {
                    sinks = new List<INetworkListManagerEvents>(_sinks.Values).ToArray();
                }

                NLM_CONNECTIVITY connectivity = _owner.GetConnectivity();
                foreach (INetworkListManagerEvents sink in sinks)
                {
                    sink.ConnectivityChanged(connectivity);
                }
            }
        }
    }
}
