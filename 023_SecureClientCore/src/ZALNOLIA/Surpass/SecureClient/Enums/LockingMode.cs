namespace ZALNOLIA.Surpass.SecureClient.Enums
{
    /// <summary>
    /// Whether the client has the machine locked down.
    /// </summary>
    public enum LockingMode
    {
        Unlocked,
        Locked
    }
}
