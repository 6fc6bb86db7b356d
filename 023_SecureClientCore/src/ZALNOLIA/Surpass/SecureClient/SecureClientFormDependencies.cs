/*
 * Bundles the services a secure client form needs into one object, so that a single dependency can
 * be passed around instead of two dozen. The constructor takes 24 interface instances and stores
 * each one unchanged in a matching public property. No checks or side effects run: a null argument
 * simply leaves its property null until a caller sets it. Because every property has a public
 * setter, any holder of the object can swap a service later, and readers then see the replacement
 * rather than the constructor's value.
 */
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
    /// Consumers can depend on ISecureClientFormDependencies instead of this concrete type. That
    /// lets tests or other hosts supply their own bundle.
    /// </summary>
    public class SecureClientFormDependencies : ISecureClientFormDependencies
    {
        /// <summary>
        /// Each parameter has a distinct interface type and maps to exactly one property. No
        /// argument is validated, wrapped or copied here, so the stored objects are the very
        /// instances the caller passed in.
        /// </summary>
        public SecureClientFormDependencies(IAdminCommunications adminCommunications, 
            IDesktopProcessManager desktopProcessManager, 
            ISystemEventMonitor systemEventMonitor,
            ICommandLineArgs commandLineArgs,
            IConstants constants,
            IHelperMethods helperMethods,
            IHtmlTemplateGenerator htmlTemplategenerator,
            IAntiCheatController antiCheatController,
            ILockDownClass lockDownClass, 
            IAssessmentService assessmentService,
            IAssessmentServiceResolver assessmentServiceResolver,
            IKeycodeCmsLookup keycodeLookup,
            IServiceFactory serviceFactory,
            IStyleProfileController styleProfileController,
            ILocalExam localExam,
            IProcessInvigilator processInvigilator,
            ICommunications commsLayerHandler,
            IMachineInformation machineInformation,
            IInvigilateService invigilateService,
            IExamStructureStorage examStructureStorage,
            IItemWorkspaceManager itemWorkspaceManager,
            ISecureClientSystemMonitor secureClientSystemMonitor,
            IRawInput rawInput,
            IHtmlPackageServerManager htmlPackageServerManager)
        {
            // The assignments follow a different order from the parameter list. That is harmless,
            // because each line is an independent store with no reads or calls between them.
            AdminCommunications = adminCommunications;
            CommandLineArgs = commandLineArgs;
            ExamStructureStorage = examStructureStorage;
            KeycodeLookup = keycodeLookup;
            Constants = constants;
            CommsLayerHandler = commsLayerHandler;
            MachineInformation = machineInformation;
            SystemEventMonitor = systemEventMonitor;
            HtmlPackageServerManager = htmlPackageServerManager;
            ProcessInvigilator = processInvigilator;
            AssessmentService = assessmentService;
            ItemWorkspaceManager = itemWorkspaceManager;
            RawInput = rawInput;
            HelperMethods = helperMethods;
            LockDownClass = lockDownClass;
            HtmlTemplategenerator = htmlTemplategenerator;
            AntiCheatController = antiCheatController;
            SecureClientSystemMonitor = secureClientSystemMonitor;
            StyleProfileController = styleProfileController;
            LocalExam = localExam;
            ServiceFactory = serviceFactory;
            AssessmentServiceResolver = assessmentServiceResolver;
            InvigilateService = invigilateService;
            DesktopProcessManager = desktopProcessManager;
        }
        /// <summary>
        /// Public setters allow replacement after construction. Nothing here synchronises reads and
        /// writes, so a swap is only visible to code that reads the property afterwards.
        /// </summary>
        public ISecureClientSystemMonitor SecureClientSystemMonitor { get; set; }
        public IAdminCommunications AdminCommunications { get; set; }
        public IDesktopProcessManager DesktopProcessManager { get; set; }
        public ISystemEventMonitor SystemEventMonitor { get; set; }
        public ICommandLineArgs CommandLineArgs { get; set; }
        public IConstants Constants { get; set; }
        public IHelperMethods HelperMethods { get; set; }
        public IHtmlTemplateGenerator HtmlTemplategenerator { get; set; }
        public IAntiCheatController AntiCheatController { get; set; }
        public ILockDownClass LockDownClass { get; set; }
        public IAssessmentService AssessmentService { get; set; }
        public IAssessmentServiceResolver AssessmentServiceResolver { get; set; }
        public IKeycodeCmsLookup KeycodeLookup { get; set; }
        public IServiceFactory ServiceFactory { get; set; }
        public IStyleProfileController StyleProfileController { get; set; }
        /// <summary>
        /// This LocalExam is its own argument. The ICommunications object held in CommsLayerHandler
        /// can carry another LocalExam reference, and nothing here makes the two agree.
        /// </summary>
        public ILocalExam LocalExam { get; set; }
        public IProcessInvigilator ProcessInvigilator { get; set; }
        /// <summary>
        /// The property name differs from its ICommunications type; the constructor fills it from
        /// the commsLayerHandler parameter.
        /// </summary>
        public ICommunications CommsLayerHandler { get; set; }
        public IMachineInformation MachineInformation { get; set; }
        public IInvigilateService InvigilateService { get; set; }
        public IExamStructureStorage ExamStructureStorage { get; set; }
        public IItemWorkspaceManager ItemWorkspaceManager { get; set; }
        public IRawInput RawInput { get; set; }
        public IHtmlPackageServerManager HtmlPackageServerManager { get; set; }
    }
}
