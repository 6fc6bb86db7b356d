namespace SecureClientCore.Utility
{
    /// <summary>
    /// Listens for the server on its own thread.
    /// </summary>
    public interface ICommonServerCommunicator
    {
        void StopCommonServerListeningThread();
    }
}
