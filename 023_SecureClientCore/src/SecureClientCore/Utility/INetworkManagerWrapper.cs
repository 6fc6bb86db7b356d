using System;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Network Manager Wrapper
    /// </summary>
    public interface INetworkManagerWrapper : IDisposable
    {
        /// <summary>
        /// Disposable, so the owner disposes it when done.
        /// </summary>
        bool IsConnected();
    }
}
