using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;

namespace SecureClient.Common.Localization
{
    [SuppressMessage(@"ReSharper", "InconsistentNaming")]
    public static class Localization
    {
        private static ResourceManager resourceManager;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new SecureClientResourceManager(Assembly.GetExecutingAssembly());
                }

                return resourceManager;
            }
        }

        public static string AdvisedToResolveIssues
        {
            get { return GetString(Names.AdvisedToResolveIssues); }
        }

        public static string ApplicationRunFailedMessage
        {
            get { return GetString(Names.ApplicationRunFailedMessage); }
        }

        public static string ApplicationRunFailedTitle
        {
            get { return GetString(Names.ApplicationRunFailedTitle); }
        }

        public static string CheckingForUpdates
        {
            get { return GetString(Names.CheckingForUpdates); }
        }

        public static string Close
        {
            get { return GetString(Names.Close); }
        }

        public static string CommunicationError
        {
            get { return GetString(Names.CommunicationError); }
        }

        public static string ConnectionFailed
        {
            get { return GetString(Names.ConnectionFailed); }
        }

        public static string ConnectionFailedToPath
        {
            get { return GetString(Names.ConnectionFailedToPath); }
        }

        public static string ConnectionOk
        {
            get { return GetString(Names.ConnectionOk); }
        }

        public static string ConnectionSuccessful
        {
            get { return GetString(Names.ConnectionSuccessful); }
        }

        public static string ContactLocalAdmin
        {
            get { return GetString(Names.ContactLocalAdmin); }
        }

        public static string ContactSystemAdmin
        {
            get { return GetString(Names.ContactSystemAdmin); }
        }

        public static string CouldNotConnectToServer
        {
            get { return GetString(Names.CouldNotConnectToServer); }
        }

        public static string EnsureAdobeFlashInstalled
        {
            get { return GetString(Names.EnsureAdobeFlashInstalled); }
        }

        public static string EnterProxyDetails
        {
            get { return GetString(Names.EnterProxyDetails); }
        }

        public static string Error
        {
            get { return GetString(Names.Error); }
        }

        public static string ErrorLoadingParameters
        {
            get { return GetString(Names.ErrorLoadingParameters); }
        }

        public static string ErrorOccured
        {
            get { return GetString(Names.ErrorOccured); }
        }

        public static string ExamLoadingFail
        {
            get { return GetString(Names.ExamLoadingFail); }
        }

        public static string Executable_CouldNotBeFound
        {
            get { return GetString(Names.Executable_CouldNotBeFound); }
        }

        public static string Exit
        {
            get { return GetString(Names.Exit); }
        }

        public static string ExitConfirmationMessage
        {
            get { return GetString(Names.ExitConfirmationMessage); }
        }

        public static string ExitConfirmationTitle
        {
            get { return GetString(Names.ExitConfirmationTitle); }
        }

        public static string Failed
        {
            get { return GetString(Names.Failed); }
        }

        public static string FailedToMeetMinimumSpecification
        {
            get { return GetString(Names.FailedToMeetMinimumSpecification); }
        }

        public static string InvigilateScreenLoadingFailed
        {
            get { return GetString(Names.InvigilateScreenLoadingFailed); }
        }

        public static string LaunchError
        {
            get { return GetString(Names.LaunchError); }
        }

        public static string LocalServer_CommunicationError
        {
            get { return GetString(Names.LocalServer_CommunicationError); }
        }

        public static string MinimumSpecification
        {
            get { return GetString(Names.MinimumSpecification); }
        }

        public static string MostLikelyCumminicationError
        {
            get { return GetString(Names.MostLikelyCumminicationError); }
        }

        public static string MultipleInstancesNotAllowed_Message
        {
            get { return GetString(Names.MultipleInstancesNotAllowed_Message); }
        }

        public static string MultipleInstancesNotAllowed_Title
        {
            get { return GetString(Names.MultipleInstancesNotAllowed_Title); }
        }

        public static string WinTextInputExperienceNotAllowed_Message
        {
            get { return GetString(Names.WinTextInputExperienceNotAllowed_Message); }
        }

        public static string OfficeAppsRunningError_Title
        {
            get { return GetString(Names.OfficeAppsRunningError_Title); }
        }

        public static string OpenFailErrorMessage
        {
            get { return GetString(Names.OpenFailErrorMessage); }
        }

        public static string OpenFailErrorMessage_NoDefaultInstalledProgram
        {
            get { return GetString(Names.OpenFailErrorMessage_NoDefaultInstalledProgram); }
        }

        public static string OpenFailErrorMessage_NotFoundApplication
        {
            get { return GetString(Names.OpenFailErrorMessage_NotFoundApplication); }
        }

        public static string OpenFailErrorTitle
        {
            get { return GetString(Names.OpenFailErrorTitle); }
        }

        public static string Password
        {
            get { return GetString(Names.Password); }
        }

        public static string PleaseBePatient
        {
            get { return GetString(Names.PleaseBePatient); }
        }

        public static string PleaseNote
        {
            get { return GetString(Names.PleaseNote); }
        }

        public static string ProceedToLogin
        {
            get { return GetString(Names.ProceedToLogin); }
        }

        public static string ProxyAddress
        {
            get { return GetString(Names.ProxyAddress); }
        }

        public static string ProxyPort
        {
            get { return GetString(Names.ProxyPort); }
        }

        public static string ProxyServer_AuthError
        {
            get { return GetString(Names.ProxyServer_AuthError); }
        }

        public static string ProxyServer_EnterCredentials
        {
            get { return GetString(Names.ProxyServer_EnterCredentials); }
        }

        public static string ProxyServer_UserDetails
        {
            get { return GetString(Names.ProxyServer_UserDetails); }
        }

        public static string ProxyTestConnection
        {
            get { return GetString(Names.ProxyTestConnection); }
        }

        public static string RemoteDesktopRunningError_Message
        {
            get { return GetString(Names.RemoteDesktopRunningError_Message); }
        }

        public static string RemoteDesktopRunningError_Title
        {
            get { return GetString(Names.RemoteDesktopRunningError_Title); }
        }

        public static string ResourceNotFoundFormated
        {
            get { return GetString(Names.ResourceNotFoundFormated); }
        }

        public static string RestartSecureClient
        {
            get { return GetString(Names.RestartSecureClient); }
        }

        public static string Retry
        {
            get { return GetString(Names.Retry); }
        }

        public static string SecureClientNeedToRestart
        {
            get { return GetString(Names.SecureClientNeedToRestart); }
        }

        public static string SecureClient_HasBeenUpdated
        {
            get { return GetString(Names.SecureClient_HasBeenUpdated); }
        }

        public static string SecureClientInitialRun_FailedUpdate
        {
            get { return GetString(Names.SecureClientInitialRun_FailedUpdate); }
        }

        public static string SecureClient_Update
        {
            get { return GetString(Names.SecureClient_Update); }
        }

        public static string SecureClientInitialRun_Update
        {
            get { return GetString(Names.SecureClientInitialRun_Update); }
        }

        public static string SecureClient_WrongParameters
        {
            get { return GetString(Names.SecureClient_WrongParameters); }
        }

        public static string SeeBelowForDetails
        {
            get { return GetString(Names.SeeBelowForDetails); }
        }

        public static string Server_CommunicationError
        {
            get { return GetString(Names.Server_CommunicationError); }
        }

        public static string SpecificationDiagnosisTitle
        {
            get { return GetString(Names.SpecificationDiagnosisTitle); }
        }

        public static string Success
        {
            get { return GetString(Names.Success); }
        }

        public static string TestExitConfirmationMessage
        {
            get { return GetString(Names.TestExitConfirmationMessage); }
        }

        public static string TestExitMessage
        {
            get { return GetString(Names.TestExitMessage); }
        }

        public static string TestReturnMessage
        {
            get { return GetString(Names.TestReturnMessage); }
        }

        public static string UnableToCloseApplication_Message
        {
            get { return GetString(Names.UnableToCloseApplication_Message); }
        }

        public static string UnableToCloseApplication_Title
        {
            get { return GetString(Names.UnableToCloseApplication_Title); }
        }

        public static string UpdaterBypassed
        {
            get { return GetString(Names.UpdaterBypassed); }
        }

        public static string Username
        {
            get { return GetString(Names.Username); }
        }

        public static string VirtualMachineDetectedMessage
        {
            get { return GetString(Names.VirtualMachineDetectedMessage); }
        }

        public static string VirtualMachineDetectedTitle
        {
            get { return GetString(Names.VirtualMachineDetectedTitle); }
        }

        public static string WrongKeycodeSuffix
        {
            get { return GetString(Names.WrongKeycodeSuffix); }
        }

        public static string YouSpecification
        {
            get { return GetString(Names.YouSpecification); }
        }

        public static string Directory_Cant_Be_Created
        {
            get { return GetString(Names.Directory_Cant_Be_Created); }
        }

        public static string AdobePro_Detected
        {
            get { return GetString(Names.AdobePro_Detected); }
        }

        public static string AdobePro_Detected_Title
        {
            get { return GetString(Names.AdobePro_Detected_Title); }
        }

        public static string TestReturnWithoutSubmitMessage
        {
            get { return GetString(Names.TestReturnWithoutSubmitMessage); }
        }

        public static string TestWithoutSubmitMessage
        {
            get { return GetString(Names.TestWithoutSubmitMessage); }
        }

        public static string CustomFiles
        {
            get { return GetString(Names.CustomFiles); }
        }

        public static string FailedSaveErrorMessage
        {
            get { return GetString(Names.FailedSaveErrorMessage); }
        }

        public static string EditorWasClosed
        {
            get { return GetString(Names.EditorWasClosed); }
        }

        public static string SecureClientNeedToRestartAfterAudioConversionError
        {
            get { return GetString(Names.SecureClientNeedToRestartAfterAudioConversionError); }
        }

        public static string ClipboardSyncDevicesError_Message
        {
            get { return GetString(Names.ClipboardSyncDevicesError_Message); }
        }

        public static string ClipboardSyncDevicesError_Title
        {
            get { return GetString(Names.ClipboardSyncDevicesError_Title); }
        }

        public static string BrowserNavigation_Back
        {
            get { return GetString(Names.BrowserNavigation_Back); }
        }

        public static string BrowserNavigation_Forward
        {
            get { return GetString(Names.BrowserNavigation_Forward); }
        }

        public static string BrowserNavigation_Home
        {
            get { return GetString(Names.BrowserNavigation_Home); }
        }

        public static string BrowserNavigation_Reload
        {
            get { return GetString(Names.BrowserNavigation_Reload); }
        }

        public static string CloseSourceMaterial_Close
        {
            get { return GetString(Names.CloseSourceMaterial_Close); }
        }

        public static string SdfDataTransferFailedMessage
        {
            get { return GetString(Names.SdfDataTransferFailedMessage); }
        }

        public static string SdfDataTransferFailedTitle
        {
            get { return GetString(Names.SdfDataTransferFailedTitle); }
        }

        public static string SdfDataTransferringMessage
        {
            get { return GetString(Names.SdfDataTransferringMessage); }
        }

        public static string ApplicationBlacklistViolation_MessageTemplate
        {
            get { return GetString(Names.ApplicationBlacklistViolation_MessageTemplate); }
        }

        public static string UnableToLaunchSecureClient
        {
            get { return GetString(Names.UnableToLaunchSecureClient); }
        }

        public static string UnableToLaunchFlashExams
        {
            get { return GetString(Names.UnableToLaunchFlashExams); }
        }

        public static string UnableToLaunchFlashExamsTitle
        {
            get { return GetString(Names.UnableToLaunchFlashExamsTitle); }
        }

        public static string Notepad_Closed_Message
        {
            get { return GetString(Names.Notepad_Closed_Message); }
        }

        public static string Notepad_File
        {
            get { return GetString(Names.Notepad_File); }
        }

        public static string Notepad_Save_Changes_Message
        {
            get { return GetString(Names.Notepad_Save_Changes_Message); }
        }

        public static string Notepad_Save_Changes_Title
        {
            get { return GetString(Names.Notepad_Save_Changes_Title); }
        }

        public static class Names
        {
            public const string AdvisedToResolveIssues = nameof(AdvisedToResolveIssues);
            public const string ApplicationRunFailedMessage = nameof(ApplicationRunFailedMessage);
            public const string ApplicationRunFailedTitle = nameof(ApplicationRunFailedTitle);
            public const string CheckingForUpdates = nameof(CheckingForUpdates);
            public const string Close = nameof(Close);
            public const string CommunicationError = nameof(CommunicationError);
            public const string ConnectionFailed = nameof(ConnectionFailed);
            public const string ConnectionFailedToPath = nameof(ConnectionFailedToPath);
            public const string ConnectionOk = nameof(ConnectionOk);
            public const string ConnectionSuccessful = nameof(ConnectionSuccessful);
            public const string ContactLocalAdmin = nameof(ContactLocalAdmin);
            public const string ContactSystemAdmin = nameof(ContactSystemAdmin);
            public const string CouldNotConnectToServer = nameof(CouldNotConnectToServer);
            public const string EnsureAdobeFlashInstalled = nameof(EnsureAdobeFlashInstalled);
            public const string EnterProxyDetails = nameof(EnterProxyDetails);
            public const string Error = nameof(Error);
            public const string ErrorLoadingParameters = nameof(ErrorLoadingParameters);
            public const string ErrorOccured = nameof(ErrorOccured);
            public const string ExamLoadingFail = nameof(ExamLoadingFail);
            public const string Executable_CouldNotBeFound = nameof(Executable_CouldNotBeFound);
            public const string Exit = nameof(Exit);
            public const string ExitConfirmationMessage = nameof(ExitConfirmationMessage);
            public const string ExitConfirmationTitle = nameof(ExitConfirmationTitle);
            public const string Failed = nameof(Failed);
            public const string FailedToMeetMinimumSpecification = nameof(FailedToMeetMinimumSpecification);
            public const string InvigilateScreenLoadingFailed = nameof(InvigilateScreenLoadingFailed);
            public const string LaunchError = nameof(LaunchError);
            public const string LocalServer_CommunicationError = nameof(LocalServer_CommunicationError);
            public const string MinimumSpecification = nameof(MinimumSpecification);
            public const string MostLikelyCumminicationError = nameof(MostLikelyCumminicationError);
            public const string MultipleInstancesNotAllowed_Message = nameof(MultipleInstancesNotAllowed_Message);
            public const string MultipleInstancesNotAllowed_Title = nameof(MultipleInstancesNotAllowed_Title);
            public const string WinTextInputExperienceNotAllowed_Message = nameof(WinTextInputExperienceNotAllowed_Message);
            public const string OfficeAppsRunningError_Title = nameof(OfficeAppsRunningError_Title);
            public const string OpenFailErrorMessage = nameof(OpenFailErrorMessage);
            public const string OpenFailErrorMessage_NoDefaultInstalledProgram = nameof(OpenFailErrorMessage_NoDefaultInstalledProgram);
            public const string OpenFailErrorMessage_NotFoundApplication = nameof(OpenFailErrorMessage_NotFoundApplication);
            public const string OpenFailErrorTitle = nameof(OpenFailErrorTitle);
            public const string Password = nameof(Password);
            public const string PleaseBePatient = nameof(PleaseBePatient);
            public const string PleaseNote = nameof(PleaseNote);
            public const string ProceedToLogin = nameof(ProceedToLogin);
            public const string ProxyAddress = nameof(ProxyAddress);
            public const string ProxyPort = nameof(ProxyPort);
            public const string ProxyServer_AuthError = nameof(ProxyServer_AuthError);
            public const string ProxyServer_EnterCredentials = nameof(ProxyServer_EnterCredentials);
            public const string ProxyServer_UserDetails = nameof(ProxyServer_UserDetails);
            public const string ProxyTestConnection = nameof(ProxyTestConnection);
            public const string RemoteDesktopRunningError_Message = nameof(RemoteDesktopRunningError_Message);
            public const string RemoteDesktopRunningError_Title = nameof(RemoteDesktopRunningError_Title);
            public const string ResourceNotFoundFormated = nameof(ResourceNotFoundFormated);
            public const string RestartSecureClient = nameof(RestartSecureClient);
            public const string Retry = nameof(Retry);
            public const string SecureClientNeedToRestart = nameof(SecureClientNeedToRestart);
            public const string SecureClient_HasBeenUpdated = nameof(SecureClient_HasBeenUpdated);
            public const string SecureClientInitialRun_FailedUpdate = nameof(SecureClientInitialRun_FailedUpdate);
            public const string SecureClient_Update = nameof(SecureClient_Update);
            public const string SecureClientInitialRun_Update = nameof(SecureClientInitialRun_Update);
            public const string SecureClient_WrongParameters = nameof(SecureClient_WrongParameters);
            public const string SeeBelowForDetails = nameof(SeeBelowForDetails);
            public const string Server_CommunicationError = nameof(Server_CommunicationError);
            public const string SpecificationDiagnosisTitle = nameof(SpecificationDiagnosisTitle);
            public const string Success = nameof(Success);
            public const string TestExitConfirmationMessage = nameof(TestExitConfirmationMessage);
            public const string TestExitMessage = nameof(TestExitMessage);
            public const string TestReturnMessage = nameof(TestReturnMessage);
            public const string UnableToCloseApplication_Message = nameof(UnableToCloseApplication_Message);
            public const string UnableToCloseApplication_Title = nameof(UnableToCloseApplication_Title);
            public const string UpdaterBypassed = nameof(UpdaterBypassed);
            public const string Username = nameof(Username);
            public const string VirtualMachineDetectedMessage = nameof(VirtualMachineDetectedMessage);
            public const string VirtualMachineDetectedTitle = nameof(VirtualMachineDetectedTitle);
            public const string WrongKeycodeSuffix = nameof(WrongKeycodeSuffix);
            public const string YouSpecification = nameof(YouSpecification);

            public const string Directory_Cant_Be_Created = nameof(Directory_Cant_Be_Created);
            public const string AdobePro_Detected = nameof(AdobePro_Detected);
            public const string AdobePro_Detected_Title = nameof(AdobePro_Detected_Title);
            public const string TestReturnWithoutSubmitMessage = nameof(TestReturnWithoutSubmitMessage);
            public const string TestWithoutSubmitMessage = nameof(TestWithoutSubmitMessage);
            public const string CustomFiles = nameof(CustomFiles);
            public const string FailedSaveErrorMessage = nameof(FailedSaveErrorMessage);
            public const string EditorWasClosed = nameof(EditorWasClosed);
            public const string SecureClientNeedToRestartAfterAudioConversionError = nameof(SecureClientNeedToRestartAfterAudioConversionError);

            public const string ClipboardSyncDevicesError_Message = nameof(ClipboardSyncDevicesError_Message);
            public const string ClipboardSyncDevicesError_Title = nameof(ClipboardSyncDevicesError_Title);

            public const string BrowserNavigation_Back = nameof(BrowserNavigation_Back);
            public const string BrowserNavigation_Forward = nameof(BrowserNavigation_Forward);
            public const string BrowserNavigation_Home = nameof(BrowserNavigation_Home);
            public const string BrowserNavigation_Reload = nameof(BrowserNavigation_Reload);
            public const string CloseSourceMaterial_Close = nameof(CloseSourceMaterial_Close);

            public const string SdfDataTransferFailedMessage = nameof(SdfDataTransferFailedMessage);
            public const string SdfDataTransferFailedTitle = nameof(SdfDataTransferFailedTitle);

            public const string SdfDataTransferringMessage = nameof(SdfDataTransferringMessage);

            public const string ApplicationBlacklistViolation_MessageTemplate = nameof(ApplicationBlacklistViolation_MessageTemplate);
            public const string UnableToLaunchSecureClient = nameof(UnableToLaunchSecureClient);
            
            static Names()
            {
                UnableToLaunchFlashExams = nameof(UnableToLaunchFlashExams);
                UnableToLaunchFlashExamsTitle = nameof(UnableToLaunchFlashExamsTitle);
                Notepad_Closed_Message = nameof(Notepad_Closed_Message);
                Notepad_File = nameof(Notepad_File);
                Notepad_Save_Changes_Message = nameof(Notepad_Save_Changes_Message);
                Notepad_Save_Changes_Title = nameof(Notepad_Save_Changes_Title);
            }

            public static string UnableToLaunchFlashExams;

            public static string UnableToLaunchFlashExamsTitle;

            public static string Notepad_Closed_Message;

            public static string Notepad_File;

            public static string Notepad_Save_Changes_Message;

            public static string Notepad_Save_Changes_Title;
        }

        public static string GetString(string key)
        {
            return ResourceManager.GetString(key);
        }
    }
}
