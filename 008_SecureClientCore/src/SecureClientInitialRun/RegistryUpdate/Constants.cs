namespace SecureClientInitialRun.RegistryUpdate
{
    /// <summary>
    /// Names used when launch links are handled and this program is registered as their handler.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Registry path the URL scheme keys are created under (HKLM or HKCU); ends with a backslash.
        /// </summary>
        public const string SurpassSubKeyPath = @"Software\Classes\";

        public const string SecureClientSatUrlProtocolFriendlyName = "URL:SecureClient Protocol";

        /// <summary>
        /// Argument added after a link's address, so the client knows it was started from a link.
        /// </summary>
        public const string EntryReportLaunch = "EntryReportLaunch";

        public const string SurpassViewerSchemeHandler = "Launched from a securebrowser link";

        public const string SurpassViewerExtensionHandler = "Launched with a .pdf file";
    }
}
