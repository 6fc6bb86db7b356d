namespace SecureClientCore.Logging
{
    /// <summary>
    /// The part of the program a log entry comes from.
    /// </summary>
    public enum Components
    {
        SecureClient
    }
}
