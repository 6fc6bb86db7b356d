namespace SecureClientInitialRun.RegistryUpdate
{
    /// <summary>
    /// Names the viewer's registry set-up uses.
    /// </summary>
    public static class Constants
    {
        /// <summary>The secure client's program file, which the Surpass links and files are opened with.</summary>
        public const string SECURECLIENT = "SecureClient.exe";
    }
}
