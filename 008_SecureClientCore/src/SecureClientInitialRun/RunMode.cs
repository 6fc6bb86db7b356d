namespace SecureClientInitialRun
{
    /// <summary>
    /// How the secure client is started; CommandLineGenerator passes it lower-cased, as the client's
    /// "web" and "html" launch arguments.
    /// </summary>
    public enum RunMode
    {
        Web,
        Html
    }
}
