namespace SecureClientInitialRun.SurpassViewer
{
    /// <summary>
    /// Names the launch-link handling logs under.
    /// </summary>
    public static class Common
    {
        public const string ModuleName = "SurpassUrlArgumentHandler";

        public const string NameCalculateKeycodes = "GetKeyCodeFromArguments";

        public const string LaunchParameters = "HandleCustomURIArgument";
    }
}
