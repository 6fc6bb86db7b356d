namespace SecureClientCore.Logging
{
    /// <summary>
    /// The ids some log entries are written with (the number is the id).
    /// </summary>
    public enum ErrorLine
    {
        Error585 = 585,
        Error593 = 593
    }
}
