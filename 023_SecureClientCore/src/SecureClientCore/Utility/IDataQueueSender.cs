namespace SecureClientCore.Utility
{
    /// <summary>
    /// Sends queued data to the server on its own thread.
    /// </summary>
    public interface IDataQueueSender
    {
        void StopDataSenderThread();
    }
}
