/*
 * Holds the literal argument names the client looks for on its command line, kept in one place so
 * every reference uses the same text.
 */
namespace SecureClientCore.CommandLineArgs
{
    public static class CommandLineArgsNames
    {
        /// <summary>
        /// Names that end in '=' are prefixes, with the value written after the sign, for example
        /// lang= followed by a language code. The rest contain no '=' and stand as bare switches.
        /// Casing differs between entries (desktopName=, byodEnabled, langfixed), so edit a value
        /// only together with the code that compares against it.
        /// </summary>
        public const string LangParam = "lang=";
        public const string LangFixedParam = "langfixed";
        public const string LocalUrlParam = "localurl=";
        public const string ByodParam = "byodEnabled";
        public const string KeycodeParam = "keycode=";
        public const string PreventAutoStartParam = "preventautostart=";
        public const string KeycodeSuffixParam = "keycodesuffix=";
        public const string MultipleKeycodesParam = "multiplekeycodes=";
        public const string WebParam = "web";
        public const string HtmlParam = "html";
        public const string MasterConnectionParam = "masterconnection";
        public const string IsUpdaterLaunchParam = "isupdaterlaunch";
        public const string IsFromRestartParam = "isfromrestart";
        public const string TextColorParam = "textcolor=";
        public const string BackgroundColorParam = "backgroundcolor=";
        public const string DisplayandprintParam = "displayandprint=";
        public const string DesktopNameParam = "desktopName=";
        public const string LaunchDefaultBrowser = "launchbrowser";
        public const string ForceTimeWarningsParam = "forceTimeWarnings";
        public const string Filepath = "filepath=";
        public const string PreloadFiles = "preloadfiles";
        public const string SurpassViewerURLParam = "surpassviewerurl=";
        public const string MaxPoolTimeForSection = "maxpooltimeforsection";
        public const string HideAdminConsole = "hideadminconsole";
        public const string OfficeSimulationParam = "officeSimulationEnabled";
        public const string RestartOnExit = "restartonexit";
        public const string ExternalVideoPlayer = "externalVideoPlayer=";
    }
}
