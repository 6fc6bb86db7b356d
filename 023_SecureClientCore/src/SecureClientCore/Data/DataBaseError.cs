namespace SecureClientCore.Data
{
    /// <summary>
    /// Message prefixes the database queries log with.
    /// </summary>
    internal static class DataBaseError
    {
        internal const string QueryFailed = "Query failed: ";
    }
}
