/*
 * Maps fixed resource keys to user-facing text and looks each string up at the moment it is read.
 * Names holds the keys, and each value equals its own identifier. Each Localization property
 * passes one key to GetString, which calls the lazily created ResourceManager. That manager reads
 * string tables embedded in this same assembly, so the language returned depends on the calling
 * thread's UI culture at read time, as set by LocalizationHelper.SetCurrentLocalization. Adding a
 * string needs a key here, a matching property, and an entry with exactly that name in each
 * embedded table.
 */
namespace SecureClient.Common.Localization
{
    using System.Resources;

    /// <summary>
    /// Static facade that caches only the manager, never the strings, so two reads of one property
    /// on threads with different UI cultures can return text in two languages.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Keys used by the properties below and by any caller that passes a key straight to
        /// GetString. Each value is the name of a resource entry and must match it character for
        /// character, because the lookup is case-sensitive unless IgnoreCase is set on the manager.
        /// </summary>
        public static class Names
        {
            /// <summary>
            /// Const keys like this one are copied into every assembly that uses them at compile
            /// time. Changing a value therefore means rebuilding those assemblies as well as
            /// renaming the entry in each embedded table.
            /// </summary>
            public const string AdvisedToResolveIssues = "AdvisedToResolveIssues";
            public const string ApplicationRunFailedMessage = "ApplicationRunFailedMessage";
            /// <summary>
            /// Title and message are separate keys looked up separately, so a table that holds only
            /// one of them gives a dialog with text in one place and null in the other.
            /// </summary>
            public const string ApplicationRunFailedTitle = "ApplicationRunFailedTitle";
            public const string CheckingForUpdates = "CheckingForUpdates";
            public const string Close = "Close";
            public const string CommunicationError = "CommunicationError";
            public const string ConnectionFailed = "ConnectionFailed";
            /// <summary>
            /// A distinct key from ConnectionFailed above; neither falls back to the other, so each
            /// needs its own entry in every language table.
            /// </summary>
            public const string ConnectionFailedToPath = "ConnectionFailedToPath";
            public const string ConnectionOk = "ConnectionOk";
            public const string ConnectionSuccessful = "ConnectionSuccessful";
            public const string ContactLocalAdmin = "ContactLocalAdmin";
            public const string ContactSystemAdmin = "ContactSystemAdmin";
            /// <summary>
            /// The text is resolved only when the property is read, so a message a caller built and
            /// kept before SetCurrentLocalization keeps the language it had then.
            /// </summary>
            public const string CouldNotConnectToServer = "CouldNotConnectToServer";
            public const string EnsureAdobeFlashInstalled = "EnsureAdobeFlashInstalled";
            public const string EnterProxyDetails = "EnterProxyDetails";
            public const string Error = "Error";
            public const string ErrorLoadingParameters = "ErrorLoadingParameters";
            public const string ErrorOccured = "ErrorOccured";
            public const string ExamLoadingFail = "ExamLoadingFail";
            /// <summary>
            /// Underscores belong to the key and to the entry name alike; the key is matched as one
            /// literal string, not split into parts.
            /// </summary>
            public const string Executable_CouldNotBeFound = "Executable_CouldNotBeFound";
            public const string Exit = "Exit";
            public const string ExitConfirmationMessage = "ExitConfirmationMessage";
            public const string ExitConfirmationTitle = "ExitConfirmationTitle";
            public const string Failed = "Failed";
            public const string FailedToMeetMinimumSpecification = "FailedToMeetMinimumSpecification";
            public const string InvigilateScreenLoadingFailed = "InvigilateScreenLoadingFailed";
            public const string LaunchError = "LaunchError";
            public const string LocalServer_CommunicationError = "LocalServer_CommunicationError";
            public const string MinimumSpecification = "MinimumSpecification";
            /// <summary>
            /// The value is matched literally against the entry name in the tables, so editing this
            /// text without renaming the entry makes the property return null.
            /// </summary>
            public const string MostLikelyCumminicationError = "MostLikelyCumminicationError";
            public const string MultipleInstancesNotAllowed_Message = "MultipleInstancesNotAllowed_Message";
            public const string MultipleInstancesNotAllowed_Title = "MultipleInstancesNotAllowed_Title";
            public const string WinTextInputExperienceNotAllowed_Message = "WinTextInputExperienceNotAllowed_Message";
            public const string OfficeAppsRunningError_Title = "OfficeAppsRunningError_Title";
            public const string OpenFailErrorMessage = "OpenFailErrorMessage";
            public const string OpenFailErrorMessage_NoDefaultInstalledProgram = "OpenFailErrorMessage_NoDefaultInstalledProgram";
            public const string OpenFailErrorMessage_NotFoundApplication = "OpenFailErrorMessage_NotFoundApplication";
            public const string OpenFailErrorTitle = "OpenFailErrorTitle";
            public const string Password = "Password";
            public const string PleaseBePatient = "PleaseBePatient";
            public const string PleaseNote = "PleaseNote";
            public const string ProceedToLogin = "ProceedToLogin";
            /// <summary>
            /// These keys return table text only; no proxy setting is read, parsed or stored here.
            /// </summary>
            public const string ProxyAddress = "ProxyAddress";
            public const string ProxyPort = "ProxyPort";
            public const string ProxyServer_AuthError = "ProxyServer_AuthError";
            public const string ProxyServer_EnterCredentials = "ProxyServer_EnterCredentials";
            public const string ProxyServer_UserDetails = "ProxyServer_UserDetails";
            public const string ProxyTestConnection = "ProxyTestConnection";
            public const string RemoteDesktopRunningError_Message = "RemoteDesktopRunningError_Message";
            public const string RemoteDesktopRunningError_Title = "RemoteDesktopRunningError_Title";
            public const string ResourceNotFoundFormated = "ResourceNotFoundFormated";
            public const string RestartSecureClient = "RestartSecureClient";
            public const string Retry = "Retry";
            public const string SecureClientNeedToRestart = "SecureClientNeedToRestart";
            public const string SecureClient_HasBeenUpdated = "SecureClient_HasBeenUpdated";
            public const string SecureClientInitialRun_FailedUpdate = "SecureClientInitialRun_FailedUpdate";
            public const string SecureClient_Update = "SecureClient_Update";
            public const string SecureClientInitialRun_Update = "SecureClientInitialRun_Update";
            public const string SecureClient_WrongParameters = "SecureClient_WrongParameters";
            public const string SeeBelowForDetails = "SeeBelowForDetails";
            public const string Server_CommunicationError = "Server_CommunicationError";
            public const string SpecificationDiagnosisTitle = "SpecificationDiagnosisTitle";
            public const string Success = "Success";
            public const string TestExitConfirmationMessage = "TestExitConfirmationMessage";
            public const string TestExitMessage = "TestExitMessage";
            public const string TestReturnMessage = "TestReturnMessage";
            public const string UnableToCloseApplication_Message = "UnableToCloseApplication_Message";
            public const string UnableToCloseApplication_Title = "UnableToCloseApplication_Title";
            public const string UpdaterBypassed = "UpdaterBypassed";
            public const string Username = "Username";
            public const string VirtualMachineDetectedMessage = "VirtualMachineDetectedMessage";
            public const string VirtualMachineDetectedTitle = "VirtualMachineDetectedTitle";
            public const string WrongKeycodeSuffix = "WrongKeycodeSuffix";
            public const string YouSpecification = "YouSpecification";
            /// <summary>
            /// Keys from here down do not follow the alphabetical order above; order inside Names
            /// has no effect on lookup, only the string values matter.
            /// </summary>
            public const string Directory_Cant_Be_Created = "Directory_Cant_Be_Created";
            public const string AdobePro_Detected = "AdobePro_Detected";
            public const string AdobePro_Detected_Title = "AdobePro_Detected_Title";
            public const string TestReturnWithoutSubmitMessage = "TestReturnWithoutSubmitMessage";
            public const string TestWithoutSubmitMessage = "TestWithoutSubmitMessage";
            public const string CustomFiles = "CustomFiles";
            public const string FailedSaveErrorMessage = "FailedSaveErrorMessage";
            public const string EditorWasClosed = "EditorWasClosed";
            public const string SecureClientNeedToRestartAfterAudioConversionError = "SecureClientNeedToRestartAfterAudioConversionError";
            public const string ClipboardSyncDevicesError_Message = "ClipboardSyncDevicesError_Message";
            public const string ClipboardSyncDevicesError_Title = "ClipboardSyncDevicesError_Title";
            /// <summary>
            /// The shared prefix is a naming convention only; the lookup treats each of these keys
            /// as an unrelated name.
            /// </summary>
            public const string BrowserNavigation_Back = "BrowserNavigation_Back";
            public const string BrowserNavigation_Forward = "BrowserNavigation_Forward";
            public const string BrowserNavigation_Home = "BrowserNavigation_Home";
            public const string BrowserNavigation_Reload = "BrowserNavigation_Reload";
            public const string CloseSourceMaterial_Close = "CloseSourceMaterial_Close";
            public const string SdfDataTransferFailedMessage = "SdfDataTransferFailedMessage";
            public const string SdfDataTransferFailedTitle = "SdfDataTransferFailedTitle";
            public const string SdfDataTransferringMessage = "SdfDataTransferringMessage";
            /// <summary>
            /// Only the raw template text is stored under this key; GetString does no formatting,
            /// so filling in any placeholders is left to the caller.
            /// </summary>
            public const string ApplicationBlacklistViolation_MessageTemplate = "ApplicationBlacklistViolation_MessageTemplate";
            public const string UnableToLaunchSecureClient = "UnableToLaunchSecureClient";
            /// <summary>
            /// Unlike the keys above, this and the five below are static fields rather than
            /// constants. Callers therefore read their current values from this class at run time
            /// instead of having them copied in at compile time.
            /// </summary>
            public static string UnableToLaunchFlashExams = "UnableToLaunchFlashExams";
            public static string UnableToLaunchFlashExamsTitle = "UnableToLaunchFlashExamsTitle";
            public static string Notepad_Closed_Message = "Notepad_Closed_Message";
            public static string Notepad_File = "Notepad_File";
            public static string Notepad_Save_Changes_Message = "Notepad_Save_Changes_Message";
            public static string Notepad_Save_Changes_Title = "Notepad_Save_Changes_Title";
        }

        /// <summary>
        /// Holds the single manager once it is built; null until the first string is read.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// Built on first access and reused afterwards. GetExecutingAssembly is evaluated inside
        /// this class, so it names the assembly containing Localization, and the string tables must
        /// be embedded there for SecureClientResourceManager to read them.
        /// </summary>
        public static ResourceManager ResourceManager => resourceManager ?? (resourceManager = new SecureClientResourceManager(System.Reflection.Assembly.GetExecutingAssembly()));

        /// <summary>
        /// Like every property below, this calls GetString on each read and keeps no copy, so the
        /// text follows the reading thread's UI culture at that moment. For example, after
        /// SetCurrentLocalization with the NL code on a thread, the lookup runs under culture "nl"
        /// on that thread.
        /// </summary>
        public static string AdvisedToResolveIssues => GetString(Localization.Names.AdvisedToResolveIssues);

        public static string ApplicationRunFailedMessage => GetString(Localization.Names.ApplicationRunFailedMessage);

        public static string ApplicationRunFailedTitle => GetString(Localization.Names.ApplicationRunFailedTitle);

        public static string CheckingForUpdates => GetString(Localization.Names.CheckingForUpdates);

        /// <summary>
        /// When the "nl" table lacks this key, the manager falls back through the parent culture
        /// chain to the invariant table. The property yields null only when none of those tables
        /// has the key.
        /// </summary>
        public static string Close => GetString(Localization.Names.Close);

        public static string CommunicationError => GetString(Localization.Names.CommunicationError);

        public static string ConnectionFailed => GetString(Localization.Names.ConnectionFailed);

        public static string ConnectionFailedToPath => GetString(Localization.Names.ConnectionFailedToPath);

        public static string ConnectionOk => GetString(Localization.Names.ConnectionOk);

        public static string ConnectionSuccessful => GetString(Localization.Names.ConnectionSuccessful);

        public static string ContactLocalAdmin => GetString(Localization.Names.ContactLocalAdmin);

        public static string ContactSystemAdmin => GetString(Localization.Names.ContactSystemAdmin);

        public static string CouldNotConnectToServer => GetString(Localization.Names.CouldNotConnectToServer);

        public static string EnsureAdobeFlashInstalled => GetString(Localization.Names.EnsureAdobeFlashInstalled);

        public static string EnterProxyDetails => GetString(Localization.Names.EnterProxyDetails);

        public static string Error => GetString(Localization.Names.Error);

        public static string ErrorLoadingParameters => GetString(Localization.Names.ErrorLoadingParameters);

        public static string ErrorOccured => GetString(Localization.Names.ErrorOccured);

        public static string ExamLoadingFail => GetString(Localization.Names.ExamLoadingFail);

        public static string Executable_CouldNotBeFound => GetString(Localization.Names.Executable_CouldNotBeFound);

        public static string Exit => GetString(Localization.Names.Exit);

        /// <summary>
        /// Read independently of ExitConfirmationTitle below; if the thread's UI culture changes
        /// between the two reads, title and message come from different tables.
        /// </summary>
        public static string ExitConfirmationMessage => GetString(Localization.Names.ExitConfirmationMessage);

        public static string ExitConfirmationTitle => GetString(Localization.Names.ExitConfirmationTitle);

        public static string Failed => GetString(Localization.Names.Failed);

        public static string FailedToMeetMinimumSpecification => GetString(Localization.Names.FailedToMeetMinimumSpecification);

        public static string InvigilateScreenLoadingFailed => GetString(Localization.Names.InvigilateScreenLoadingFailed);

        public static string LaunchError => GetString(Localization.Names.LaunchError);

        public static string LocalServer_CommunicationError => GetString(Localization.Names.LocalServer_CommunicationError);

        public static string MinimumSpecification => GetString(Localization.Names.MinimumSpecification);

        public static string MostLikelyCumminicationError => GetString(Localization.Names.MostLikelyCumminicationError);

        public static string MultipleInstancesNotAllowed_Message => GetString(Localization.Names.MultipleInstancesNotAllowed_Message);

        public static string MultipleInstancesNotAllowed_Title => GetString(Localization.Names.MultipleInstancesNotAllowed_Title);

        public static string WinTextInputExperienceNotAllowed_Message => GetString(Localization.Names.WinTextInputExperienceNotAllowed_Message);

        public static string OfficeAppsRunningError_Title => GetString(Localization.Names.OfficeAppsRunningError_Title);

        public static string OpenFailErrorMessage => GetString(Localization.Names.OpenFailErrorMessage);

        public static string OpenFailErrorMessage_NoDefaultInstalledProgram => GetString(Localization.Names.OpenFailErrorMessage_NoDefaultInstalledProgram);

        public static string OpenFailErrorMessage_NotFoundApplication => GetString(Localization.Names.OpenFailErrorMessage_NotFoundApplication);

        public static string OpenFailErrorTitle => GetString(Localization.Names.OpenFailErrorTitle);

        /// <summary>
        /// Returns the table text stored under the key Password, not a credential; nothing here
        /// reads or keeps user input.
        /// </summary>
        public static string Password => GetString(Localization.Names.Password);

        public static string PleaseBePatient => GetString(Localization.Names.PleaseBePatient);

        public static string PleaseNote => GetString(Localization.Names.PleaseNote);

        public static string ProceedToLogin => GetString(Localization.Names.ProceedToLogin);

        public static string ProxyAddress => GetString(Localization.Names.ProxyAddress);

        public static string ProxyPort => GetString(Localization.Names.ProxyPort);

        public static string ProxyServer_AuthError => GetString(Localization.Names.ProxyServer_AuthError);

        public static string ProxyServer_EnterCredentials => GetString(Localization.Names.ProxyServer_EnterCredentials);

        public static string ProxyServer_UserDetails => GetString(Localization.Names.ProxyServer_UserDetails);

        public static string ProxyTestConnection => GetString(Localization.Names.ProxyTestConnection);

        public static string RemoteDesktopRunningError_Message => GetString(Localization.Names.RemoteDesktopRunningError_Message);

        public static string RemoteDesktopRunningError_Title => GetString(Localization.Names.RemoteDesktopRunningError_Title);

        /// <summary>
        /// Returned unformatted; any arguments the text expects must be supplied by the caller,
        /// since GetString adds none.
        /// </summary>
        public static string ResourceNotFoundFormated => GetString(Localization.Names.ResourceNotFoundFormated);

        public static string RestartSecureClient => GetString(Localization.Names.RestartSecureClient);

        public static string Retry => GetString(Localization.Names.Retry);

        /// <summary>
        /// This key and the audio-conversion restart key further down are unrelated, so reading one
        /// never returns the other's text.
        /// </summary>
        public static string SecureClientNeedToRestart => GetString(Localization.Names.SecureClientNeedToRestart);

        public static string SecureClient_HasBeenUpdated => GetString(Localization.Names.SecureClient_HasBeenUpdated);

        public static string SecureClientInitialRun_FailedUpdate => GetString(Localization.Names.SecureClientInitialRun_FailedUpdate);

        public static string SecureClient_Update => GetString(Localization.Names.SecureClient_Update);

        public static string SecureClientInitialRun_Update => GetString(Localization.Names.SecureClientInitialRun_Update);

        public static string SecureClient_WrongParameters => GetString(Localization.Names.SecureClient_WrongParameters);

        public static string SeeBelowForDetails => GetString(Localization.Names.SeeBelowForDetails);

        public static string Server_CommunicationError => GetString(Localization.Names.Server_CommunicationError);

        public static string SpecificationDiagnosisTitle => GetString(Localization.Names.SpecificationDiagnosisTitle);

        public static string Success => GetString(Localization.Names.Success);

        public static string TestExitConfirmationMessage => GetString(Localization.Names.TestExitConfirmationMessage);

        public static string TestExitMessage => GetString(Localization.Names.TestExitMessage);

        public static string TestReturnMessage => GetString(Localization.Names.TestReturnMessage);

        public static string UnableToCloseApplication_Message => GetString(Localization.Names.UnableToCloseApplication_Message);

        public static string UnableToCloseApplication_Title => GetString(Localization.Names.UnableToCloseApplication_Title);

        public static string UpdaterBypassed => GetString(Localization.Names.UpdaterBypassed);

        public static string Username => GetString(Localization.Names.Username);

        public static string VirtualMachineDetectedMessage => GetString(Localization.Names.VirtualMachineDetectedMessage);

        public static string VirtualMachineDetectedTitle => GetString(Localization.Names.VirtualMachineDetectedTitle);

        public static string WrongKeycodeSuffix => GetString(Localization.Names.WrongKeycodeSuffix);

        /// <summary>
        /// Like every property, this reads the entry whose name equals the property's own name,
        /// since each Names value equals its identifier.
        /// </summary>
        public static string YouSpecification => GetString(Localization.Names.YouSpecification);

        public static string Directory_Cant_Be_Created => GetString(Localization.Names.Directory_Cant_Be_Created);

        public static string AdobePro_Detected => GetString(Localization.Names.AdobePro_Detected);

        public static string AdobePro_Detected_Title => GetString(Localization.Names.AdobePro_Detected_Title);

        public static string TestReturnWithoutSubmitMessage => GetString(Localization.Names.TestReturnWithoutSubmitMessage);

        public static string TestWithoutSubmitMessage => GetString(Localization.Names.TestWithoutSubmitMessage);

        public static string CustomFiles => GetString(Localization.Names.CustomFiles);

        public static string FailedSaveErrorMessage => GetString(Localization.Names.FailedSaveErrorMessage);

        public static string EditorWasClosed => GetString(Localization.Names.EditorWasClosed);

        public static string SecureClientNeedToRestartAfterAudioConversionError => GetString(Localization.Names.SecureClientNeedToRestartAfterAudioConversionError);

        public static string ClipboardSyncDevicesError_Message => GetString(Localization.Names.ClipboardSyncDevicesError_Message);

        public static string ClipboardSyncDevicesError_Title => GetString(Localization.Names.ClipboardSyncDevicesError_Title);

        /// <summary>
        /// The four navigation labels are separate lookups, so a toolbar built from them does four
        /// resource lookups each time it is populated.
        /// </summary>
        public static string BrowserNavigation_Back => GetString(Localization.Names.BrowserNavigation_Back);

        public static string BrowserNavigation_Forward => GetString(Localization.Names.BrowserNavigation_Forward);

        public static string BrowserNavigation_Home => GetString(Localization.Names.BrowserNavigation_Home);

        public static string BrowserNavigation_Reload => GetString(Localization.Names.BrowserNavigation_Reload);

        public static string CloseSourceMaterial_Close => GetString(Localization.Names.CloseSourceMaterial_Close);

        /// <summary>
        /// Message, title and progress text for this case are three separate keys, and each
        /// language table needs all three for none of them to come back null.
        /// </summary>
        public static string SdfDataTransferFailedMessage => GetString(Localization.Names.SdfDataTransferFailedMessage);

        public static string SdfDataTransferFailedTitle => GetString(Localization.Names.SdfDataTransferFailedTitle);

        public static string SdfDataTransferringMessage => GetString(Localization.Names.SdfDataTransferringMessage);

        /// <summary>
        /// Returns null, not an empty template, when no table in the culture chain has this entry,
        /// so a caller that formats it must handle that case.
        /// </summary>
        public static string ApplicationBlacklistViolation_MessageTemplate => GetString(Localization.Names.ApplicationBlacklistViolation_MessageTemplate);

        public static string UnableToLaunchSecureClient => GetString(Localization.Names.UnableToLaunchSecureClient);

        /// <summary>
        /// Reads a static key field rather than a constant, so it uses the key's value as it stands
        /// at the moment of the read.
        /// </summary>
        public static string UnableToLaunchFlashExams => GetString(Localization.Names.UnableToLaunchFlashExams);

        public static string UnableToLaunchFlashExamsTitle => GetString(Localization.Names.UnableToLaunchFlashExamsTitle);

        public static string Notepad_Closed_Message => GetString(Localization.Names.Notepad_Closed_Message);

        public static string Notepad_File => GetString(Localization.Names.Notepad_File);

        public static string Notepad_Save_Changes_Message => GetString(Localization.Names.Notepad_Save_Changes_Message);

        /// <summary>
        /// Like the rest, this reads through ResourceManager on every call, so whichever property
        /// is read first anywhere also creates the manager.
        /// </summary>
        public static string Notepad_Save_Changes_Title => GetString(Localization.Names.Notepad_Save_Changes_Title);

        /// <summary>
        /// Every property ends here. With no culture argument, ResourceManager.GetString uses the
        /// calling thread's CultureInfo.CurrentUICulture, returns null when no table in the
        /// fallback chain has the key, and throws ArgumentNullException for a null key.
        /// </summary>
        public static string GetString(string key) => ResourceManager.GetString(key);
    }
}
