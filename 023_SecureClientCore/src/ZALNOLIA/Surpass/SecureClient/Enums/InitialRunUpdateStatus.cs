namespace ZALNOLIA.Surpass.SecureClient.Enums
{
    /// <summary>
    /// Result of swapping in an update left by the launcher at start-up.
    /// </summary>
    public enum InitialRunUpdateStatus
    {
        NoUpdate,
        UpdateSucceeded,
        UpdateFailed
    }
}
