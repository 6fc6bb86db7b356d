namespace SecureClientCore.Sync.InfoObjects
{
    /// <summary>
    /// The sync controller's status. NotRunning is 0, so an unset status reads as NotRunning rather than Running.
    /// </summary>
    public enum EClientSyncControllerStatusCode
    {
        NotRunning = 0,
        Running = 1,
        Syncing = 2,
        Error = 3
    }
}
