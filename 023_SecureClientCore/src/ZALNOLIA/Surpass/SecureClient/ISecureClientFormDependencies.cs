using TelreVik;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;
using ZALNOLIA.Surpass.SecureClient.Utility;
using ProcessInvigilation;
using Surpass.Common.DesktopManagement;
using SecureClientCore;
using SecureClientCore.Analytics;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Local;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.StyleProfile;
using SecureClientCore.SystemEventLogging;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The services the secure client forms take in one piece (registered as an aggregate service
    /// and by SecureClientFormDependencies).
    /// </summary>
    public interface ISecureClientFormDependencies
    {
        ISecureClientSystemMonitor SecureClientSystemMonitor { get; }
        IAdminCommunications AdminCommunications { get; }
        IDesktopProcessManager DesktopProcessManager { get; }
        ISystemEventMonitor SystemEventMonitor { get; }
        ICommandLineArgs CommandLineArgs { get; }
        IConstants Constants { get; }
        IHelperMethods HelperMethods { get; }
        IHtmlTemplateGenerator HtmlTemplategenerator { get; }
        IAntiCheatController AntiCheatController { get; }
        ILockDownClass LockDownClass { get; }
        IAssessmentService AssessmentService { get; }
        IAssessmentServiceResolver AssessmentServiceResolver { get; }
        IKeycodeCmsLookup KeycodeLookup { get; }
        IServiceFactory ServiceFactory { get; }
        IStyleProfileController StyleProfileController { get; }
        ILocalExam LocalExam { get; }
        IProcessInvigilator ProcessInvigilator { get; }
        ICommunications CommsLayerHandler { get; }
        IMachineInformation MachineInformation { get; }
        IInvigilateService InvigilateService { get; }
        IExamStructureStorage ExamStructureStorage { get; }
        IItemWorkspaceManager ItemWorkspaceManager { get; }
        IRawInput RawInput { get; }
        IHtmlPackageServerManager HtmlPackageServerManager { get; }
    }
}
