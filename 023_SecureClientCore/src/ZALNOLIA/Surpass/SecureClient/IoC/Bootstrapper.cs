/*
 * Builds one Autofac container in the constructor and hands out services from it through Resolve
 * until Dispose tears it down. The constructor runs the registration methods in a fixed order and
 * calls Build last, so every registration must be added before that call. Two parallel service
 * graphs are wired side by side: one under the Html-suffixed CConnectionType names and one under
 * the plain names. Each graph links its parts by name through ResolvedParameterFactory.Create
 * calls. Which document-editor starters are keyed to the editor RunnerType values depends on two
 * command-line flags read at construction.
 */
using Autofac;
using Autofac.Core;
using Autofac.Extras.AggregateService;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;
using ZALNOLIA.Surpass.SecureClient.SurpassViewer;
using ZALNOLIA.Surpass.SecureClient.Utility;
using ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList;
using TelreVik;
using Easy.MessageHub;
using ProcessInvigilation;
using SecureClient.AdminConsole;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.SecureAssessCommunication;
using SecureClient.AdminConsole.Services;
using SecureClient.Common;
using SecureClient.Common.ProcessInvigilation;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.Parameters;
using Surpass.Common.DesktopManagement;
using Surpass.Common.DesktopManagement.ProcessStarter;
using Surpass.Common.Windows.UnmanagedDlls;
using SecureClientCore;
using SecureClientCore.Analytics;
using SecureClientCore.Attachments;
using SecureClientCore.CDNResources;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.ConfigFactory;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Local;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Local.Storages;
using SecureClientCore.Logging;
using SecureClientCore.Model.ExamStructure;
using SecureClientCore.RestApiClient;
using SecureClientCore.StyleProfile;
using SecureClientCore.SystemEventLogging;
using SecureClientCore.Utility;
using SecureClientCore.Utility.Audio;
using SecureClientCore.Utility.ExecutionWithRetries;
using SecureClientCore.Web;
using System;
using System.Collections.Generic;
using SecureClientCore.Interfaces;

namespace ZALNOLIA.Surpass.SecureClient.IoC
{
	/// <summary>
	/// Owns the built container for its whole lifetime; every component the container creates is
	/// released through Dispose, apart from those marked ExternallyOwned.
	/// </summary>
	public class Bootstrapper : IBootstrapper, IDisposable
	{
		/// <summary>
		/// The four editor names keep the plain and source-material editors apart, so the two
		/// registration modes never share a named ICustomEditor entry.
		/// </summary>
		private const string SpreadsheetEditorName = nameof(SpreadsheetEditor);
		private const string DocumentEditorName = nameof(DocumentEditor);
		private const string SpreadsheetEditorSourceMaterialName = "SpreadsheetEditorSourceMaterial";
		private const string DocumentEditorSourceMaterialName = "DocumentEditorSourceMaterial";
		/// <summary>
		/// Assigned only at the end of the constructor; lambdas that read it, such as the
		/// FormService factory, run at resolution time, after it is set.
		/// </summary>
		private readonly IContainer _container;
		private readonly ContainerBuilder _builder;
		private readonly ICommandLineArgs _commandLineArgs;

		/// <summary>
		/// The order of the Register calls matters only in that all of them must come before Build;
		/// the registration methods do not depend on each other's results.
		/// </summary>
		public Bootstrapper(ICommandLineArgs args, CCompatibilityInformation minimumSpecInfo, IMessageHub messageHub)
		{
			_commandLineArgs = args;
			// Used only during registration to supply interval values; IConstants consumers get a
			// separate CConstants registered in RegisterUniqueTypes.
			var constants = new CConstants();
			_builder = new ContainerBuilder();

			RegisterSingletons(messageHub);
			RegisterUniqueTypes(constants, new CClientInformation().ClientInformation);
			// Screen-capture support is checked once, on a throwaway helper rather than the
			// registered singleton. The result is fixed for the container's life as the editors'
			// IsRecordingEnabled flag.
			var canCaptureScreen = new EnableScreenCapturingHelper().CanCaptureScreen();
			RegisterProcessStarters(constants, canCaptureScreen);
			RegisterHtmlServices();
			RegisterWCF();
			RegisterSurpassViewerForm();
			RegisterWebForm();

			// After Build, no more registrations can be added through _builder.
			_container = _builder.Build();
		}
		public T Resolve<T>()
		{
			// Resolution fails with an Autofac exception for unregistered services. Keyed and
			// named registrations here are not reachable through this plain, unnamed Resolve.
			return _container.Resolve<T>();
		}
		public void Dispose()
		{
			// Disposing the container disposes the disposable components it owns, singletons
			// included; the ExternallyOwned custom editors are left to their users.
			_container.Dispose();
		}

		private void RegisterSingletons(IMessageHub messageHub)
		{
			// The caller's hub becomes the one IMessageHub for every consumer; because it is not
			// marked ExternallyOwned, Autofac disposes it with the container if it is disposable.
			_builder.RegisterInstance(messageHub).As<IMessageHub>().SingleInstance();
			// The lambda captures the Bootstrapper, so _container is read on first resolution, by
			// which time Build has assigned it; FormService therefore receives the live container
			// itself.
			_builder.Register(r => new FormService(_container, r.Resolve<ICommandLineArgs>(), r.Resolve<IMessageHub>())).As<IFormSelector>().SingleInstance();
		}

		/// <summary>
		/// Registrations without SingleInstance use Autofac's default of a new instance per
		/// resolution. Those below therefore give each consumer its own object, e.g.
		/// AdminConsoleUserService, RestApiClient and SecureAssessGateway.
		/// </summary>
		private void RegisterUniqueTypes(CConstants constants, string clientInformation)
		{
			_builder.RegisterType<CandidateTokenStorage>().As<ICandidateTokenStorage>().SingleInstance();

			_builder.RegisterType<EnableScreenCapturingHelper>().As<IEnableScreenCapturingHelper>().SingleInstance();
			_builder.RegisterType<UnmanagedDllFactory>().As<IUnmanagedDllFactory>().SingleInstance();
			_builder.RegisterType<WebViewerWhitelist>().As<IWebViewerWhitelist>().SingleInstance();
			// Exposed under every interface CHelperMethods implements, all served by one shared
			// instance.
			_builder.RegisterType<CHelperMethods>().AsImplementedInterfaces().SingleInstance();
			_builder.RegisterType<AdminConsoleUserService>().As<IAdminConsoleUserService>();
			_builder.RegisterType<WebClientFactory>().As<IWebClientFactory>().SingleInstance();
			_builder.RegisterType<ItemWorkspaceManager>().As<IItemWorkspaceManager>();
			_builder.RegisterType<AdminConsoleConfigurationService>().As<IAdminConsoleConfigurationService>();
			_builder.RegisterType<MultipleKeycodeService>().As<IMultipleKeycodeService>().SingleInstance();
			_builder.RegisterType<FileAttachStructureProvider>().As<IFileAttachStructureProvider>();
			_builder.RegisterType<FileSystemHelper>().As<IFileSystemHelper>();
			_builder.RegisterType<AdvancedEncryptionKeyProvider>().As<IAdvancedEncryptionKeyProvider>();
			// Registered as an already-built instance, so every consumer gets this exact object
			// without the container constructing anything.
			_builder.RegisterInstance<IExecutionWithRetriesService>(ExecutionWithRetriesService.Instance);
			_builder.RegisterType<RestApiClient>().As<IRestApiClient>();
			_builder.RegisterType<CQuestionPickerAdapterFactory>().As<IQuestionPickerAdapterFactory>().SingleInstance();
			_builder.RegisterType<SecureAssessGateway>().As<ISecureAssessGateway>();
			_builder.RegisterType<AdminConsoleRestExamService>().As<IAdminConsoleRestExamService>();
			_builder.RegisterType<SignatureAnalyzeWrapper>().As<ISignatureAnalyzeWrapper>().SingleInstance();
			// Registered under its concrete type only; each form registration's OnActivated hook
			// passes the new form to SetForm on this one shared object.
			_builder.RegisterInstance(new MainFormInfo()).SingleInstance();
			// The aggregate-service extension builds a proxy implementing the interface whose
			// members resolve from the container. This unnamed registration is what plain
			// resolution returns, separate from the two named SecureClientFormDependencies
			// registrations further down.
			_builder.RegisterAggregateService<ISecureClientFormDependencies>();
			_builder.RegisterInstance(_commandLineArgs).As<ICommandLineArgs>();
			// The client information string is computed once in the constructor and frozen into
			// this instance.
			_builder.RegisterInstance(new MachineInformation(clientInformation)).As<IMachineInformation>();

			_builder.RegisterType<LockDownClass>().As<ILockDownClass>().SingleInstance();

			// NamedParameter matches the constructor parameter by its exact name. Renaming that
			// parameter would make Autofac try to resolve the interval from the container instead.
			_builder.RegisterType<DesktopProcessManager>().As<IDesktopProcessManager>()
				.WithParameters(new[]
				{
					new NamedParameter(
						"byodMonitoringIntervalSeconds",
						constants.BYOD_PROCESS_MONITORING_INTERVAL_SECONDS)
				})
				.SingleInstance();

			// LocalURL is read from the arguments now, at registration, not when the lookup is
			// first resolved.
			_builder.RegisterType<CKeycodeCmsLookup>().As<IKeycodeCmsLookup>().WithParameter("localUrl", _commandLineArgs.LocalURL).SingleInstance();
			_builder.RegisterType<CServiceFactory>().As<IServiceFactory>().SingleInstance();

			_builder.RegisterType<AntiCheatController>().As<IAntiCheatController>().SingleInstance();

			_builder.RegisterType<AntiCheatControllerConfigObject>().As<IAntiCheatControllerConfigObject>().SingleInstance();
			// Each resolution of IAntiCheatKillerConfigObject returns this same object, holding
			// only the white-list file name set here.
			_builder.RegisterInstance(new AntiCheatKillerConfigObject
			{
				WhiteListFileName = "AntiCheatWhiteList.xml"
			}).As<IAntiCheatKillerConfigObject>();

			// CConnection.GetInstance runs once here, and the container always hands out the
			// object it returned at this moment.
			_builder.RegisterInstance(CConnection.GetInstance()).As<IConnection>();
			// DataBaseQueries is registered twice, as its concrete type and as IData. Each
			// registration holds whatever its own GetInstance call returned.
			_builder.RegisterInstance(DataBaseQueries.GetInstance()).As<DataBaseQueries>();
			_builder.RegisterInstance(DataBaseQueries.GetInstance()).As<IData>();
			_builder.RegisterType<ExamStructureStorage>().As<IExamStructureStorage>().SingleInstance();
			_builder.RegisterType<RawInput>().As<IRawInput>().SingleInstance();
			_builder.RegisterType<CStyleProfileController>().As<IStyleProfileController>().SingleInstance();
			_builder.RegisterType<ExamMarkerController>().As<IExamMarkerController>().SingleInstance();
			_builder.RegisterType<CDNResourceController>().As<ICDNResourceController>().SingleInstance();
			_builder.RegisterInstance(CInvigilateService.GetInstance()).As<IInvigilateService>();
			_builder.RegisterType<AttachmentController>().As<IAttachmentController>().SingleInstance();
			_builder.RegisterType<Storage>().As<IStorage>().SingleInstance();
			_builder.RegisterType<AntiCheatKiller>().As<IAntiCheatKiller>().SingleInstance();
			_builder.RegisterType<AntiCheatMonitor>().As<IAntiCheatMonitor>().SingleInstance();
			_builder.RegisterType<ProcessHelper>().As<IProcessHelper>().SingleInstance();
			_builder.RegisterType<PowerStatus>().As<IPowerStatus>().SingleInstance();
			// A fresh CConstants, distinct from the constructor's local instance used for
			// registration values.
			_builder.RegisterInstance(new CConstants()).As<IConstants>();
			_builder.RegisterType<PhotoViewerRunner>().As<IPhotoViewerRunner>().SingleInstance();
			_builder.RegisterInstance(Logger.GetInstance()).As<ILogger>();
			_builder.RegisterType<SystemInformation>().As<ISystemInformation>().SingleInstance();
			// The "seconds" argument is fixed at 3 for the single SystemEventMonitor.
			_builder.RegisterType<SystemEventMonitor>().As<ISystemEventMonitor>().SingleInstance().WithParameter("seconds", 3);
			_builder.RegisterType<SecureAssessSettingsStorage>().As<ISecureAssessSettingsStorage>().SingleInstance();
			_builder.RegisterType<CLocalAdmin>().As<ICLocalAdmin>().SingleInstance();
			_builder.RegisterType<EncryptionConstants>().As<IEncryptionConstants>();
			_builder.RegisterType<AdminConsoleProductService>().As<IAdminConsoleProductService>();
			_builder.RegisterType<WhiteListLoader>().As<IWhiteListLoader>().SingleInstance();
			_builder.RegisterType<FileWrapper>().As<IFileWrapper>().SingleInstance();
			_builder.RegisterType<CAudioConverter>().As<IAudioConverter>().SingleInstance();
			_builder.RegisterType<AwardingOrganisationService>().As<IAwardingOrganisationService>().SingleInstance();
			// The process-invigilation configuration is loaded once while registering, so later
			// changes to its source are not seen by resolved consumers.
			_builder.RegisterInstance(ConfigControllerFactory.GetProcessInvigilationConfiguration()).As<IConfigProcessInvigilation>();
			_builder.RegisterType<ProcessInvigilator>().As<IProcessInvigilator>().SingleInstance();
			// Registered only as its concrete type, so consumers must depend on RunnerTypeDetector
			// itself rather than an interface.
			_builder.RegisterType<RunnerTypeDetector>().As<RunnerTypeDetector>().SingleInstance();
		}

		/// <summary>
		/// Process starters are keyed by RunnerType. SecondaryViewer and the two MS Office
		/// application keys are always registered, and the document-editor keys depend on the
		/// command-line flags.
		/// </summary>
		private void RegisterProcessStarters(CConstants constants, bool canCaptureScreen)
		{
			// Each call to GetSharedParameters builds a new list with new kernel32 and user32
			// objects. The secondary viewer, the Office applications and the Office document
			// editors therefore do not share these parameter objects.
			List<Parameter> launcherProcessParameters = GetSharedParameters(constants);

			_builder.RegisterType<ProcessStarterBase>()
				.Keyed<IProcessStarterBase>(RunnerType.SecondaryViewer)
				.WithParameters(launcherProcessParameters)
				.SingleInstance();

			MsOfficeApplicationsRegistration(constants);

			// Only when both flags are true do the editor keys map to the custom editors. Their
			// WithRecordingEnabled keys exist only then. With either flag false, e.g. ByodEnabled
			// true and OfficeSimulationEnabled false, the Excel and Word editor keys go to
			// MsOfficeApplicationStarter.
			if (_commandLineArgs.ByodEnabled && _commandLineArgs.OfficeSimulationEnabled)
			{
				RegularDocsRegistration(canCaptureScreen);
				ChromiumEditorRegistration(canCaptureScreen);
			}
			else
			{
				OfficeDocsRegistration(constants);
			}
		}

		/// <summary>
		/// Receives canCaptureScreen from the constructor under the name isRecordingEnabled.
		/// </summary>
		private void RegularDocsRegistration(bool isRecordingEnabled)
		{
			// One CustomEditorParameters object is created here and captured by both lambdas, so
			// every spreadsheet and document editor from this method receives the same parameters
			// instance.
			var editorParameters = new
			{
				customEditorParameters = new CustomEditorParameters
				{
					AutoSaveEnabled = true,
					IsRecordingEnabled = isRecordingEnabled,
					Mode = CustomEditorModes.NoSourceMaterial
				}
			};
			// No SingleInstance, so each resolution builds a new editor; ExternallyOwned keeps the
			// container from disposing it, leaving that to its user.
			_builder.Register(_ => new SpreadsheetEditor(editorParameters.customEditorParameters)).Named<ICustomEditor>(SpreadsheetEditorName).ExternallyOwned();
			_builder.Register(_ => new DocumentEditor(editorParameters.customEditorParameters)).Named<ICustomEditor>(DocumentEditorName).ExternallyOwned();
			// The starters are per-resolution too, so resolving ExcelDocumentEditor twice yields
			// two starters, each with its own new editor, unlike the singleton
			// MsOfficeApplicationStarter registrations.
			_builder.Register(_ => new DocumentEditorStarter(_.ResolveNamed<ICustomEditor>(SpreadsheetEditorName), _.Resolve<ILogger>())).Keyed<IProcessStarterBase>(RunnerType.ExcelDocumentEditor);
			_builder.Register(_ => new DocumentEditorStarter(_.ResolveNamed<ICustomEditor>(DocumentEditorName), _.Resolve<ILogger>())).Keyed<IProcessStarterBase>(RunnerType.WordDocumentEditor);
		}
		/// <summary>
		/// Same shape as RegularDocsRegistration, but in WithSourceMaterial mode. It uses the
		/// source-material names and the WithRecordingEnabled keys, so both editor sets coexist.
		/// </summary>
		private void ChromiumEditorRegistration(bool isRecordingEnabled)
		{
			var editorParameters = new
			{
				customEditorParameters = new CustomEditorParameters
				{
					AutoSaveEnabled = true,
					IsRecordingEnabled = isRecordingEnabled,
					Mode = CustomEditorModes.WithSourceMaterial
				}
			};
			_builder.Register(_ => new SpreadsheetEditor(editorParameters.customEditorParameters)).Named<ICustomEditor>(SpreadsheetEditorSourceMaterialName).ExternallyOwned();
			_builder.Register(_ => new DocumentEditor(editorParameters.customEditorParameters)).Named<ICustomEditor>(DocumentEditorSourceMaterialName).ExternallyOwned();
			_builder.Register(_ => new DocumentEditorStarter(_.ResolveNamed<ICustomEditor>(SpreadsheetEditorSourceMaterialName), _.Resolve<ILogger>())).Keyed<IProcessStarterBase>(RunnerType.ExcelDocumentEditorWithRecordingEnabled);
			_builder.Register(_ => new DocumentEditorStarter(_.ResolveNamed<ICustomEditor>(DocumentEditorSourceMaterialName), _.Resolve<ILogger>())).Keyed<IProcessStarterBase>(RunnerType.WordDocumentEditorWithRecordingEnabled);
		}

		/// <summary>
		/// The four named parameters must match the starters' constructor parameter names. The
		/// kernel32 and user32 wrappers come from new UnmanagedDllFactory instances, not from the
		/// container's singleton factory.
		/// </summary>
		private List<Parameter> GetSharedParameters(CConstants constants)
		{
			List<Parameter> processStarterSharedParameters = new List<Parameter>
			{
				new NamedParameter("kernel32", new UnmanagedDllFactory().GetUnmanagedDll<IKernel32>()),
				new NamedParameter("user32", new UnmanagedDllFactory().GetUnmanagedDll<IUser32>()),
				new NamedParameter("desktopName", _commandLineArgs.DesktopName),
				new NamedParameter("byodMonitoringIntervalSeconds", constants.BYOD_PROCESS_MONITORING_INTERVAL_SECONDS),
			};
			return processStarterSharedParameters;
		}

		/// <summary>
		/// Excel and Word are two separate registrations, each SingleInstance, so each key gets its
		/// own MsOfficeApplicationStarter even though both use the same parameter list.
		/// </summary>
		private void MsOfficeApplicationsRegistration(CConstants constants)
		{
			List<Parameter> processStarterParameters = GetSharedParameters(constants);

			_builder.RegisterType<MsOfficeApplicationStarter>().Keyed<IProcessStarterBase>(RunnerType.ExcelApplication).WithParameters(processStarterParameters).SingleInstance();
			_builder.RegisterType<MsOfficeApplicationStarter>().Keyed<IProcessStarterBase>(RunnerType.WordApplication).WithParameters(processStarterParameters).SingleInstance();
		}

		/// <summary>
		/// Used when the custom editors are not enabled, so the Excel and Word editor keys launch
		/// MsOfficeApplicationStarter with the shared parameters.
		/// </summary>
		private void OfficeDocsRegistration(CConstants constants)
		{
			List<Parameter> processStarterParameters = GetSharedParameters(constants);

			_builder.RegisterType<MsOfficeApplicationStarter>().Keyed<IProcessStarterBase>(RunnerType.ExcelDocumentEditor).WithParameters(processStarterParameters).SingleInstance();
			_builder.RegisterType<MsOfficeApplicationStarter>().Keyed<IProcessStarterBase>(RunnerType.WordDocumentEditor).WithParameters(processStarterParameters).SingleInstance();
		}

		/// <summary>
		/// Builds the HTML service graph. Every link below refers to an Html-suffixed
		/// CConnectionType name, and changing a name in one registration requires changing every
		/// Create call that refers to it.
		/// </summary>
		private void RegisterHtmlServices()
		{
			// Without SingleInstance, this lambda runs, and GetInstance is called, on every
			// resolution of the HTML assessment service.
			_builder.Register(_ => CAssessmentServiceWebHTML.GetInstance(_commandLineArgs.LocalURL, "")).Named<IAssessmentService>(CConnectionType.CassessmentServiceWebHtml);

			// The resolver is a singleton and receives the HTML assessment service through its
			// "assessmentService" constructor parameter.
			_builder
				.RegisterType<CAssessmentServiceResolver>()
				.Named<IAssessmentServiceResolver>(CConnectionType.CAssessmentServiceResolverWebHtml)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"assessmentService",
						CConnectionType.CassessmentServiceWebHtml)
				})
				.SingleInstance();

			_builder.RegisterType<HtmlTemplateGenerator>().As<IHtmlTemplateGenerator>();
			// Named with nameof so the HTML DocumentsService registration below can refer to it by
			// the same string.
			_builder.RegisterType<DocumentsStrategyHtml>().Named<IDocumentsStrategy>(nameof(DocumentsStrategyHtml)).SingleInstance();

			// No SingleInstance here, so each resolution builds a new exams service. The singleton
			// form creator below keeps whichever one it received.
			_builder
				.RegisterType<AdminConsoleExamsService>()
				.Named<IAdminConsoleExamsService>(CConnectionType.AdminConsoleExamsServiceHtml)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAdminCommunications>(
						"communicationsAdmin",
						CConnectionType.IAdminCommunicationServiceHTML),
					ResolvedParameterFactory.Create<ICommunications>(
						"communications",
						CConnectionType.ICommunicationServiceHTML),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExamHtml)
				});

			// Its "dependencies" argument is the HTML SecureClientFormDependencies, not the
			// unnamed aggregate-service proxy.
			_builder
				.RegisterType<AdminConsoleFormCreator>()
				.Named<IAdminConsoleFormCreator>(CConnectionType.AdminConsoleFormCreatorHtml)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAdminConsoleExamsService>(
						"adminConsoleExamsService",
						CConnectionType.AdminConsoleExamsServiceHtml),
					ResolvedParameterFactory.Create<ISecureClientFormDependencies>(
						"dependencies",
						CConnectionType.SecureClientFormDependenciesHtml)
				})
				.SingleInstance();

			// This LocalCExamHtml singleton is the local exam shared by every HTML consumer below.
			// It does not pass withOfflineMode, unlike the online variant.
			_builder
				.RegisterType<CLocalExamHTML>()
				.Named<ILocalExam>(CConnectionType.LocalCExamHtml)
				.WithParameters(new Parameter[]
				{
					new NamedParameter("htmlExam", true),
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWebHtml),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"serviceResolver",
						CConnectionType.CAssessmentServiceResolverWebHtml),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentServiceHtml)
				})
				.SingleInstance();

			// A second, distinct CLocalExamHTML singleton that passes withOfflineMode false.
			// Nothing else in this method refers to LocalCExamHtmlOnline.
			_builder
				.RegisterType<CLocalExamHTML>()
				.Named<ILocalExam>(CConnectionType.LocalCExamHtmlOnline)
				.WithParameters(new Parameter[]
				{
					new NamedParameter("withOfflineMode", false),
					new NamedParameter("htmlExam", true),
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWebHtml),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"serviceResolver",
						CConnectionType.CAssessmentServiceResolverWebHtml),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentServiceHtml)
				})
				.SingleInstance();

			// Uses the HTML documents strategy named above, so HTML and web document services
			// never share a strategy.
			_builder
				.RegisterType<DocumentsService>()
				.Named<IDocumentsService>(CConnectionType.DocumentServiceHtml)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IDocumentsStrategy>(
						"documentsStrategy",
						nameof(DocumentsStrategyHtml))
				})
				.SingleInstance();

			// masterConnection is read from the arguments at registration and fixed for the
			// singleton.
			_builder
				.RegisterType<CCommunications>()
				.Named<ICommunications>(CConnectionType.ICommunicationServiceHTML)
				.WithParameters(new Parameter[]
				{
					new NamedParameter("masterConnection", _commandLineArgs.MasterConnection),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExamHtml),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentServiceHtml),
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWebHtml),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"assessmentServiceResolver",
						CConnectionType.CAssessmentServiceResolverWebHtml)
				})
				.SingleInstance();

			// Takes the HTML ICommunications singleton, so admin and candidate communications
			// share one CCommunications object.
			_builder
				.RegisterType<CAdminCommunications>()
				.Named<IAdminCommunications>(CConnectionType.IAdminCommunicationServiceHTML)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWebHtml),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentServiceHtml),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"serviceResolver",
						CConnectionType.CAssessmentServiceResolverWebHtml),
					ResolvedParameterFactory.Create<ICommunications>(
						"communications",
						CConnectionType.ICommunicationServiceHTML)
				})
				.SingleInstance();

			_builder
				.RegisterType<SecureClientSystemMonitor>()
				.Named<ISecureClientSystemMonitor>(CConnectionType.SecureClientSystemMonitorHtml)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExamHtml)
				})
				.SingleInstance();

			// Unlike the web graph's server, no port is passed; Autofac picks the constructor it
			// can satisfy.
			_builder
				.RegisterType<SimpleHttpServer>()
				.Named<ISimpleHttpServer>(CConnectionType.SimpleHttpServerHtml)
				.SingleInstance();

			// Combines the HTML local exam with the HTML-only HTTP server.
			_builder
				.RegisterType<HtmlPackageServerManager>()
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExamHtml),
					ResolvedParameterFactory.Create<ISimpleHttpServer>(
						"simpleHttpServer",
						CConnectionType.SimpleHttpServerHtml)
				})
				.Named<IHtmlPackageServerManager>(CConnectionType.HttpPackageServerHtml)
				.SingleInstance();

			// Gathers the seven HTML singletons above into one object under the HTML dependencies
			// name; each Create names one of them.
			_builder
				.RegisterType<SecureClientFormDependencies>()
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"assessmentService",
						CConnectionType.CassessmentServiceWebHtml),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"assessmentServiceResolver",
						CConnectionType.CAssessmentServiceResolverWebHtml),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExamHtml),
					ResolvedParameterFactory.Create<ICommunications>(
						"communicationService",
						CConnectionType.ICommunicationServiceHTML),
					ResolvedParameterFactory.Create<IAdminCommunications>(
						"communicationsAdmin",
						CConnectionType.IAdminCommunicationServiceHTML),
					ResolvedParameterFactory.Create<ISecureClientSystemMonitor>(
						"secureClientSystemMonitor",
						CConnectionType.SecureClientSystemMonitorHtml),
					ResolvedParameterFactory.Create<IHtmlPackageServerManager>(
						"htmlPackageServerManager",
						CConnectionType.HttpPackageServerHtml)
				})
				.Named<ISecureClientFormDependencies>(CConnectionType.SecureClientFormDependenciesHtml)
				.SingleInstance();

			// The Chromium form is per-resolution. Each new instance is handed to the shared
			// MainFormInfo through SetForm as soon as it is activated.
			_builder
				.RegisterType<SecureClientChromiumForm>()
				.As<SecureClientChromiumForm>()
				.WithParameters(
					new[] {
						ResolvedParameterFactory.Create<IAdminConsoleFormCreator>(
							"adminConsoleFormCreator", 
							CConnectionType.AdminConsoleFormCreatorHtml),
						ResolvedParameterFactory.Create<ISecureClientFormDependencies>(
							"formDependencies", 
							CConnectionType.SecureClientFormDependenciesHtml),
						ResolvedParameterFactory.Create<IDocumentsService>(
							"documentsService",
							CConnectionType.DocumentServiceHtml)
					}).OnActivated(e => e.Context.Resolve<MainFormInfo>().SetForm(e.Instance)
				);
		}

		/// <summary>
		/// Mirrors the HTML graph under the plain CConnectionType names, with CLocalExam and the
		/// web assessment service in place of their HTML counterparts.
		/// </summary>
		private void RegisterWCF()
		{
			// GetInstance runs once at registration time, unlike the HTML registration, whose
			// lambda calls it per resolution.
			_builder.RegisterInstance<IAssessmentService>(CAssessmentServiceWeb.GetInstance()).Named<IAssessmentService>(CConnectionType.CassessmentServiceWeb);
			_builder
				.RegisterType<CAssessmentServiceResolver>()
				.Named<IAssessmentServiceResolver>(CConnectionType.CAssessmentServiceResolverWeb)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"assessmentService", 
						CConnectionType.CassessmentServiceWeb)
				})
				.SingleInstance();

			_builder
				.RegisterType<CLocalExam>()
				.Named<ILocalExam>(CConnectionType.LocalCExam)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWeb),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"serviceResolver",
						CConnectionType.CAssessmentServiceResolverWeb),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentService)
				})
				.SingleInstance();

			// Named by nameof, so the web DocumentsService below can refer to it by the same
			// string.
			_builder.RegisterType<DocumentsStrategy>().Named<IDocumentsStrategy>(nameof(DocumentsStrategy)).SingleInstance();

			// Per-resolution like its HTML counterpart; only the singleton form creator below pins
			// one instance.
			_builder
				.RegisterType<AdminConsoleExamsService>()
				.Named<IAdminConsoleExamsService>(CConnectionType.AdminConsoleExamsService)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAdminCommunications>(
						"communicationsAdmin",
						CConnectionType.IAdminCommunicationService),
					ResolvedParameterFactory.Create<ICommunications>(
						"communications",
						CConnectionType.ICommunicationService),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExam)
				});

			// Named with nameof(AdminConsoleFormCreator) rather than a CConnectionType value;
			// SecureClientForm refers to it by that same string.
			_builder
				.RegisterType<AdminConsoleFormCreator>()
				.Named<IAdminConsoleFormCreator>(nameof(AdminConsoleFormCreator))
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAdminConsoleExamsService>(
						"adminConsoleExamsService",
						CConnectionType.AdminConsoleExamsService),
					ResolvedParameterFactory.Create<ISecureClientFormDependencies>(
						"dependencies", 
						CConnectionType.SecureClientFormDependencies)
				})
				.SingleInstance();

			_builder
				.RegisterType<DocumentsService>()
				.Named<IDocumentsService>(CConnectionType.DocumentService)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IDocumentsStrategy>(
						"documentsStrategy",
						nameof(DocumentsStrategy))
				})
				.SingleInstance();

			_builder
				.RegisterType<CCommunications>()
				.Named<ICommunications>(CConnectionType.ICommunicationService)
				.WithParameters(new Parameter[]
				{
					new NamedParameter("masterConnection", _commandLineArgs.MasterConnection),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExam),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentService),
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWeb),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"assessmentServiceResolver",
						CConnectionType.CAssessmentServiceResolverWeb)
				})
				.SingleInstance();

			_builder
				.RegisterType<CAdminCommunications>()
				.Named<IAdminCommunications>(CConnectionType.IAdminCommunicationService)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"webService",
						CConnectionType.CassessmentServiceWeb),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"serviceResolver",
						CConnectionType.CAssessmentServiceResolverWeb),
					ResolvedParameterFactory.Create<IDocumentsService>(
						"documentsService",
						CConnectionType.DocumentService),
					ResolvedParameterFactory.Create<ICommunications>(
						"communications",
						CConnectionType.ICommunicationService)
				})
				.SingleInstance();

			_builder
				.RegisterType<SecureClientSystemMonitor>()
				.Named<ISecureClientSystemMonitor>(CConnectionType.SecureClientSystemMonitor)
				.WithParameters(new[] 
				{
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExam)
				})
				.SingleInstance();

			// Built through a lambda so the server is bound to CConstants.LOCALHOST_WEB_EXAM_PORT.
			_builder.Register(_ => new SimpleHttpServer(CConstants.LOCALHOST_WEB_EXAM_PORT))
				.Named<ISimpleHttpServer>(CConnectionType.SimpleHttpServer)
				.SingleInstance();

			// Built explicitly with the LocalCExamHtml local exam and the port-bound server above;
			// resolving it therefore also creates that HTML singleton.
			_builder.Register(_ => new HtmlPackageServerManager(
					_.ResolveNamed<ILocalExam>(CConnectionType.LocalCExamHtml),
					_.ResolveNamed<ISimpleHttpServer>(CConnectionType.SimpleHttpServer)))
				.Named<IHtmlPackageServerManager>(CConnectionType.HttpPackageServer)
				.SingleInstance();

			// Gathers the web graph's singletons into one object under the plain dependencies
			// name, for SecureClientForm.
			_builder
				.RegisterType<SecureClientFormDependencies>()
				.Named<ISecureClientFormDependencies>(CConnectionType.SecureClientFormDependencies)
				.WithParameters(new[]
				{
					ResolvedParameterFactory.Create<IAssessmentService>(
						"assessmentService",
						CConnectionType.CassessmentServiceWeb),
					ResolvedParameterFactory.Create<IAssessmentServiceResolver>(
						"assessmentServiceResolver",
						CConnectionType.CAssessmentServiceResolverWeb),
					ResolvedParameterFactory.Create<ILocalExam>(
						"localExam",
						CConnectionType.LocalCExam),
					ResolvedParameterFactory.Create<ICommunications>(
						"communicationService",
						CConnectionType.ICommunicationService),
					ResolvedParameterFactory.Create<IAdminCommunications>(
						"communicationsAdmin",
						CConnectionType.IAdminCommunicationService),
					ResolvedParameterFactory.Create<ISecureClientSystemMonitor>(
						"secureClientSystemMonitor",
						CConnectionType.SecureClientSystemMonitor),
					ResolvedParameterFactory.Create<IHtmlPackageServerManager>(
						"htmlPackageServerManager",
						CConnectionType.HttpPackageServer)
				})
				.SingleInstance();

			// The three NamedParameters given null make Autofac pass null instead of resolving
			// those constructor arguments. withOfflineMode is fixed to false.
			_builder
				.RegisterType<SecureClientForm>()
				.As<SecureClientForm>()
				.WithParameters(
					new Parameter[]
						{
							ResolvedParameterFactory.Create<ISecureClientFormDependencies>("dependencies", CConnectionType.SecureClientFormDependencies),
							ResolvedParameterFactory.Create<IDocumentsService>("documentsService", CConnectionType.DocumentService),
							ResolvedParameterFactory.Create<IAdminConsoleFormCreator>("adminConsoleFormCreator", nameof(AdminConsoleFormCreator)),
							new NamedParameter("withOfflineMode", false),
							new NamedParameter("keyProvider", null),
							new NamedParameter("audioRecorder", null),
							new NamedParameter("audioBlocker", null)
						}).OnActivated(e => e.Context.Resolve<MainFormInfo>().SetForm(e.Instance)
					);
		}

		/// <summary>
		/// The BYOD flag is captured from the arguments at registration; each resolved web form is
		/// passed to MainFormInfo on activation.
		/// </summary>
		private void RegisterWebForm()
		{
			_builder
				.RegisterType<SecureClientWebForm>()
				.As<SecureClientWebForm>()
				.WithParameter(new NamedParameter("byodEnabled", _commandLineArgs.ByodEnabled))
				.OnActivated(e => e.Context.Resolve<MainFormInfo>().SetForm(e.Instance)
					);
		}

		/// <summary>
		/// The viewer URL comes from the command line at registration; the anonymous wrapper only
		/// holds the single named "url" parameter.
		/// </summary>
		private void RegisterSurpassViewerForm()
		{
			var surpassViewerParameters = new
			{
				surpassViewerUrl = new NamedParameter("url", _commandLineArgs.SurpassViewerURL)
			};

			_builder
				.RegisterType<SurpassViewerForm>()
				.As<SurpassViewerForm>()
				.WithParameters(new[] { surpassViewerParameters.surpassViewerUrl })
				.OnActivated(e => e.Context.Resolve<MainFormInfo>().SetForm(e.Instance)
					);
		}
	}
}
