/*
 * Runs the main window of a locked-down exam client and routes requests from the delivery layer to
 * the code that handles them. Incoming XML calls reach SecureClientUI_FlashCall, which passes tool
 * calls through an idempotent proxy and rewrites, forwards or acts on login, lockdown and
 * notification requests. Replies go back as small JSON-like strings built by ActionTraffic.
 * StartLockDown and StopLockDown switch system lockdown, anti-cheat and process invigilation under
 * one lock, and OnLaunchExternalTool opens popups, docked panels or the document editor through
 * ExternalToolManager. Comms events are wired in the Shown handler, not the constructor. Shutdown
 * goes through CloseSecureClient, which either moves to the next battery keycode or runs sync
 * cleanup and then CloseForm.
 */
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;
using ZALNOLIA.Surpass.SecureClient.Utility;
using ProcessInvigilation;
using TelreVik;
using TelreVik.Models;
using Easy.MessageHub;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Analytics;
using SecureClientCore.Attachments;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.Enums;
using SecureClientCore.ExternalToolData;
using SecureClientCore.ExternalTools;
using SecureClientCore.ExternalTools.ApplicationTool;
using SecureClientCore.Local;
using SecureClientCore.Local.AntiCheat;
using SecureClientCore.Local.Enums;
using SecureClientCore.Local.Models;
using SecureClientCore.StyleProfile;
using SecureClientCore.Sync;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Surpass.Common.DesktopManagement;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace ZALNOLIA.Surpass.SecureClient
{
    public partial class SecureClientForm : SecureClientBaseLocalForm, ISecureclientForm
    {
        #region Delegates and Events
        /// <summary>
        /// Raised by OnToolPdfFileSelectionChanged with the order of the PDF that a web-browser
        /// tool now shows.
        /// </summary>
        public event ExternalToolPdfSelectionDelegate ExternalToolPdfSelectionEvent;

        /// <summary>
        /// Parameterless delegate whose BeginInvoke lets StartAntiCheat run the controller's Start
        /// method away from the calling thread.
        /// </summary>
        private delegate void AntiCheatController();
        /// <summary>
        /// Lets CloseForm marshal itself onto the UI thread while keeping its restart flag.
        /// </summary>
        private delegate void CloseDelegate(bool restartInitialRun);
        /// <summary>
        /// Lets DownloadMethod start the admin layer's exam download asynchronously with a user
        /// name and exam list.
        /// </summary>
        private delegate void ExamsDownloader(string username, string list);
        /// <summary>
        /// The order value is the index that the tool reports for the selected PDF.
        /// </summary>
        public delegate void ExternalToolPdfSelectionDelegate(int order);
        #endregion

        #region Member Variables

        #region Static
        /// <summary>
        /// Static, so the cleanup-on-exit switch and log message text come from one shared factory
        /// for every form instance.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        /// <summary>
        /// Consulted in OnLocalExamSetupCompleted to decide whether screen capturing gets logged.
        /// </summary>
        public static IEnableScreenCapturingHelper EnableScreenCapturingHelper = new Utility.EnableScreenCapturingHelper();
        /// <summary>
        /// Static and replaced by every constructor call. CleanupJunkOnExit sets it to null after
        /// stopping lockdown, so lockdown cannot start again once cleanup has run.
        /// </summary>
        public static ILockDownClass LockDown;
        /// <summary>
        /// Static flag set by WndProc when Windows asks to end the session in BYOD mode;
        /// OnFormClosing then cancels the normal close and runs ExitApplication.
        /// </summary>
        private static bool shouldBeCloseSecureClient = false;
        #endregion

        #region Protected
        /// <summary>
        /// Stores the current battery keycode so that CloseSecureClient can update or delete it as
        /// keycodes are used up.
        /// </summary>
        protected IMultipleKeycodeService MultipleKeycodeService;
        #endregion

        #region Private
        /// <summary>
        /// Poll interval in milliseconds used by WaitForFlashCallsAndClose while it waits for the
        /// call counter to reach zero.
        /// </summary>
        private const int FlashMethodCallWaiting = 500;
        /// <summary>
        /// Milliseconds after which Dispose cancels its token. Task.Run only checks the token
        /// before the wait task starts.
        /// </summary>
        private const int CancellationTokenSourceWaiting = 20000;
        /// <summary>
        /// Windows message sent when the user logs off or the system shuts down; WndProc uses it to
        /// allow closing while locked.
        /// </summary>
        private const int WM_QUERYENDSESSION = 17;
        /// <summary>
        /// Windows message sent before the window moves or resizes; WndProc then hides minimised
        /// attachments and tools.
        /// </summary>
        private const int WM_WINDOWPOSCHANGING = 70;

        /// <summary>
        /// Set once in the constructor as the application base directory plus a configured relative
        /// path, then handed to both comms layers when the form is shown.
        /// </summary>
        private readonly string _assessmentDeliveryPath = string.Empty;

        private readonly ICommunications _commsLayerHandler;
        private readonly IAdminCommunications _adminCommsLayerHandler;
        private readonly IDesktopProcessManager _desktopProcessManager;

        private readonly IInvigilateService _invigilateService;
        private readonly IHtmlTemplateGenerator _htmlTemplateGenerator;
        private readonly IKeycodeCmsLookup _keycodeLookup;
        private readonly IProcessInvigilator _processInvigilator;
        private readonly IHelperMethods _helperMethods;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly IAntiCheatController _antiCheatController;
        private readonly IAssessmentService _assessmentService;
        private readonly IAssessmentServiceResolver _assessmentServiceResolver;
        private readonly IServiceFactory _serviceFactory;
        private readonly IStyleProfileController _styleProfileController;
        private readonly ILocalExam _localExam;
        /// <summary>
        /// Optional extra handler added to, and removed from, each web-browser tool controller's
        /// ExternalToolEvent next to OnToolPopupClosed.
        /// </summary>
        private readonly ExternalToolEventDelegate _toolPopUpCloseEVent;
        private readonly IAttachmentController _attachmentController;
        private readonly IDocumentsService _documentsService;
        private readonly MainFormInfo _mainFormInfo;
        private readonly IMessageHub _messageHub;
        /// <summary>
        /// The panel that holds the HTML delivery engine; it is passed to the split-container
        /// layout when the layout is built and rebuilt.
        /// </summary>
        private readonly Control _htmlDeliveryEngineControl;
        private readonly bool _systemEventMonitorStarted;
        private readonly bool _isHtmlCall;
        /// <summary>
        /// Owner for popups and the thread that UI work is marshalled to; the constructor sets it
        /// to this form when no owner is given.
        /// </summary>
        private readonly SecureClientBaseForm _popUpOwner;
        private readonly IConstants _constants;
        /// <summary>
        /// Only created in BYOD mode when the form is not an HTML call; CleanupJunkOnExit stops it
        /// only if it exists.
        /// </summary>
        private readonly RemoteDesktopMonitor _remoteDesktopMonitor;
        private readonly IAdminConsoleFormCreator _adminConsoleFormCreator;
        private readonly ISecureClientSystemMonitor _secureClientSystemMonitor;
        private readonly ExternalToolFactory _externalToolFactory;
        private readonly IMachineInformation _machineInformation;
        private readonly SecureClientUISettings _secureClientUISettings;
        private readonly ILogger _logger;
        private readonly IHtmlPackageServerManager _htmlPackageServerManager;

        /// <summary>
        /// Dashboard browser form. InitInviligilateFormForDashboard rebuilds it, and the download
        /// and notification methods call into it, so they need it to exist first.
        /// </summary>
        private SecureAssessWebBrowserForm _secureAssessWebBrowserForm;
        /// <summary>
        /// Created in SecureClientForm_Shown; SecureClientUI_FlashCall forwards non-tool requests
        /// to it, so those requests depend on the form having been shown.
        /// </summary>
        private CFlashCommunications _flashCommunications;
        /// <summary>
        /// Created by InitSynchronizeController; CloseSecureClient asks it for cleanup on exit, and
        /// quit and restart paths dispose it.
        /// </summary>
        private CSyncController _syncController;
        private StyleProfileReportWebBrowserForm _reportForm;

        /// <summary>
        /// Current lockdown mode. StartLockDown and StopLockDown change it under _lockdownLocker,
        /// and OnFormClosing and the resize handler read it to block closing or un-maximising.
        /// </summary>
        private ZALNOLIA.Surpass.SecureClient.Enums.LockingMode _lockedDown = ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked;
        private readonly object _lockdownLocker = new object();

        /// <summary>
        /// Tracks the open tool controllers so they can be reused, brought to front, replaced or
        /// closed by tool type.
        /// </summary>
        private readonly ExternalToolManager _externalToolManager = new ExternalToolManager();
        /// <summary>
        /// Popups opened by OpenToolPopup, keyed by their metadata Id; the close methods remove
        /// entries by index.
        /// </summary>
        private readonly List<SecureClientExternalToolPopupForm> _externalToolPopupForms = new List<SecureClientExternalToolPopupForm>();

        /// <summary>
        /// get method call number
        /// </summary>
        private int _flashMethodCallCount;

        /// <summary>
        /// get popup call boolean condition
        /// </summary>
        private bool _popupOpen;
        /// <summary>
        /// get tool Popup instance
        /// </summary>
        private SecureClientToolPopup _popup;

        /// <summary>
        /// Stops CloseSecureClient from asking the sync controller for cleanup a second time once
        /// cleanup has started.
        /// </summary>
        private bool _cleanupOnExitTriggered;
        /// <summary>
        /// Carries the restart request from CloseSecureClient to OnCleanupOnExitCompleted, which
        /// runs later from the sync job.
        /// </summary>
        private bool _restartInitialRunRequired;
        /// <summary>
        /// Tool calls pass through this proxy keyed on the full request XML, so that repeated
        /// identical calls can be handled by the proxy.
        /// </summary>
        private readonly IdempotentCallsProxy<string> _toolsCallsProxy = new IdempotentCallsProxy<string>();

        /// <summary>
        /// Holds the validation response used by CreateValidatedLoginRequest to turn login requests
        /// into validateLogin requests.
        /// </summary>
        private SwitchToFlashDriverEventArgs _switchToFlashDriverEventArgs;

        private IContainer components;
        /// <summary>
        /// Set once close has been confirmed, so the queued second Close skips the confirmation
        /// dialog.
        /// </summary>
        private bool m_closing;
        /// <summary>
        /// Set once a close is under way; OnFormClosing then skips the dialog and treats the close
        /// as confirmed.
        /// </summary>
        private bool m_closeSubmitted;
        /// <summary>
        /// Set by quit, exit and log-off paths; while it is false, OnFormClosing refuses to close a
        /// locked form.
        /// </summary>
        private bool m_exitQuit;
        private Panel splashImage;
        private NotifyIcon m_notifyIcon;
        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Stores the injected services, starts remote-desktop and system-session monitoring,
        /// builds the designer controls and reads UI settings; event wiring to the comms layers
        /// waits for the Shown handler.
        /// </summary>
        public SecureClientForm(bool isHtmlCall, SecureClientBaseForm popUpOwner,
                                Control htmlDeliveryEnginePanelControl,
                                ISecureClientFormDependencies dependencies,
                                ExternalToolEventDelegate toolPopUpCloseEVent,
                                IAdminConsoleFormCreator adminConsoleFormCreator,
                                IAttachmentController attachmentController,
                                IDocumentsService documentsService,
                                MainFormInfo mainFormInfo,
                                IMessageHub messageHub,
                                IMultipleKeycodeService multipleKeycodeService,
                                ILogger logger) : base(dependencies)
        {
            // Falls back to the shared logger so logging works even when no logger is passed.
            _logger = logger ?? SecureClientCore.Logging.Logger.GetInstance();
            _logger.LogEvent("Created", "SecureClientForm", "Constructor");
            _isHtmlCall = isHtmlCall;
            // Without an owner the form owns its own popups, so the popup and marshalling code
            // never sees a null owner.
            _popUpOwner = popUpOwner ?? this;
            _toolPopUpCloseEVent = toolPopUpCloseEVent;
            _htmlDeliveryEngineControl = htmlDeliveryEnginePanelControl;

            _assessmentServiceResolver = dependencies.AssessmentServiceResolver;
            _commandLineArgs = dependencies.CommandLineArgs;
            _invigilateService = dependencies.InvigilateService;
            _htmlTemplateGenerator = dependencies.HtmlTemplategenerator;
            _machineInformation = dependencies.MachineInformation;
            _desktopProcessManager = dependencies.DesktopProcessManager;
            _htmlPackageServerManager = dependencies.HtmlPackageServerManager;
            _serviceFactory = dependencies.ServiceFactory;
            _styleProfileController = dependencies.StyleProfileController;
            _processInvigilator = dependencies.ProcessInvigilator;
            LockDown = dependencies.LockDownClass;
            _assessmentDeliveryPath = AppDomain.CurrentDomain.BaseDirectory +
                                      Properties.Settings.Default.assessmentDeliveryPath;
            _commsLayerHandler = dependencies.CommsLayerHandler; //Hooking it with the communications layer after creating it
            _antiCheatController = dependencies.AntiCheatController;
            _keycodeLookup = dependencies.KeycodeLookup;
            _localExam = dependencies.LocalExam;
            // Subscribed here so that BYOD process monitoring starts as soon as the local exam
            // finishes setting up.
            _localExam.SetupCompleted += OnLocalExamSetupCompleted;
            _adminConsoleFormCreator = adminConsoleFormCreator;
            _attachmentController = attachmentController;
            _documentsService = documentsService;
            _mainFormInfo = mainFormInfo;
            _messageHub = messageHub;

            _constants = dependencies.Constants;
            _helperMethods = dependencies.HelperMethods;

            _adminCommsLayerHandler = dependencies.AdminCommunications;
            _assessmentService = dependencies.AssessmentService;

            MultipleKeycodeService = multipleKeycodeService;

            // Remote desktop monitoring runs only in BYOD mode and only for the Flash-hosted form;
            // a detected connection ends the application through OnRemoteDesktopConnected.
            if (_commandLineArgs.ByodEnabled)
            {
                if (!_isHtmlCall)
                {
                    _logger.LogEvent("Creating remote desktop monitor.", "SecureClientForm", "Constructor");
                    _remoteDesktopMonitor = RemoteDesktopMonitor.GetInstance();

                    _remoteDesktopMonitor.RemoteDesktopHasBeenConnected += OnRemoteDesktopConnected;
                    _remoteDesktopMonitor.StartRemoteDesktopMonitoringThread();
                }
            }

            _processInvigilator = dependencies.ProcessInvigilator;

            _desktopProcessManager = dependencies.DesktopProcessManager;
            _commsLayerHandler = dependencies.CommsLayerHandler;
            _logger.LogEvent("Setting up system event monitor.", "SecureClientForm", "Constructor");

            _secureClientSystemMonitor = dependencies.SecureClientSystemMonitor;
            // Monitoring is set up before the session handler is attached; any session-state
            // change then exits the application.
            _secureClientSystemMonitor.SetupSystemEventMonitor();

            _secureClientSystemMonitor.SessionStateChanged += OnSystemSessionStateChanged;
            #region Init
            // A failure building the controls is logged and shown to the user, but construction
            // carries on, so the fields below are still set.
            try
            {
                _logger.LogEvent("Calling InitializeComponent", "SecureClientForm", "Constructor");
                InitializeComponent();
                AddSplitControlToParrent(splashImage);
            }
            catch (Exception ex)
            {
                _logger.LogException(string.Format(CultureInfo.InvariantCulture, "An error has Occurred."), ex, "SecureClientForm", "Constructor");

                var sb = new StringBuilder();
                sb.Append(global::SecureClient.Common.Localization.Localization.ApplicationRunFailedMessage);
                sb.Append(Environment.NewLine);
                sb.Append(global::SecureClient.Common.Localization.Localization.EnsureAdobeFlashInstalled);

                MessageBox.Show(sb.ToString(), global::SecureClient.Common.Localization.Localization.ApplicationRunFailedTitle);
            }

            //Set icon for the tray.
            try
            {
                // The icon is read from the application folder; if the file is missing the error
                // is logged and the form keeps its default icon.
                Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + @"SecureClient.ico");
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "Constructor");
                Console.WriteLine(ex.Message);
            }

            _secureClientUISettings = new SecureClientUISettings(dependencies.Constants, _machineInformation);
            _localExam.SecureClientUISettings = _secureClientUISettings;
            // Split-screen decides whether docked tools are kept alongside others;
            // CreateWebBrowserBasedExternalTool closes other browser tools when it is off.
            IsSplitScreenEnabled = _secureClientUISettings.SplitScreenEnabled;
            // MP4 conversion counts as enabled whenever an external video player was given on the
            // command line.
            IsEmbeddedMp4ConversionEnabled = _commandLineArgs.ExternalVideoPlayer != null;
            _externalToolFactory = new ExternalToolFactory(_attachmentController);
            #endregion
        }
        #endregion

        #region Properties
        public bool IsSplitScreenEnabled { get; set; }

        public bool IsEmbeddedMp4ConversionEnabled { get; set; }

        public bool IsPopupClosedfromCross { get; set; }

        /// <summary>
        /// When true, OnFormClosing and OnReturnData return at once, which skips close
        /// confirmation, monitor shutdown and reply handling.
        /// </summary>
        public bool DisableFlashComms { get; set; }

        public SecureClientChromiumForm SecureClientChromiumForm { get; internal set; }

        public SwitchToFlashDriverEventArgs SwitchToFlashDriverEventArgs
        {
            get { return _switchToFlashDriverEventArgs; }
            set { _switchToFlashDriverEventArgs = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Called from the Load event; InitializeLayout catches its own errors, so this catch only
        /// sees failures outside it.
        /// </summary>
        public void SecureClientFormLoad()
        {
            try
            {
                InitializeLayout();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "SecureClientFormLoad");
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds the dashboard without showing it, swaps the default download handler for the
        /// given one, and then lets the caller adjust the form.
        /// </summary>
        public void InitInviligilateFormForDownload(string username, string token, Action<SecureAssessWebBrowserForm> afterInitAction, SecureAssessWebBrowserForm.DownloadClick downloadAction)
        {
            InitInviligilateFormForDashboard(username, token, false);
            SetDownloadMethod(downloadAction);

            afterInitAction?.Invoke(_secureAssessWebBrowserForm);
        }

        public void SetDownloadMethod(SecureAssessWebBrowserForm.DownloadClick action)
        {
            // Removing DownloadMethod first means only the supplied action runs when the download
            // button is clicked. The dashboard form must exist already.
            _secureAssessWebBrowserForm.m_downloadClick -= DownloadMethod;
            _secureAssessWebBrowserForm.m_downloadClick += action;
        }

        public void NotifyDownloadCompleted()
        {
            // The string names a script function in the dashboard page; the empty string is passed
            // as its argument.
            _secureAssessWebBrowserForm.ExecuteJavaScripts("DownloadExamsButtonClickCompleted", string.Empty);
        }

        public void ShowInsufficientPermissionsForDownloadPopup(object examIds)
        {
            // The exam ids are passed as the argument to the page function that reports missing
            // permissions.
            _secureAssessWebBrowserForm.ExecuteJavaScripts("DownloadExamsButtonClickInvalidPermissions", examIds);
        }

        public void OnDownloadExamsStarted()
        {
            _secureAssessWebBrowserForm.ExecuteJavaScripts("DownloadExamsButtonClickBegin", string.Empty);
        }

        /// <summary>
        /// Handler for the admin layer's window request; unlike the download path it shows the
        /// dashboard.
        /// </summary>
        public void CommsLayerHandler_RequestSecureClientWindow(string username, string token)
        {
            InitInviligilateFormForDashboard(username, token, true);
        }

        /// <summary>
        /// Receives the requests sent by the delivery layer and passes them to the correct handler.
        /// </summary>
        /// <param name="sender">Who sent the request</param>
        /// <param name="requestXML">The request XML that was sent</param>
        public void SecureClientUI_FlashCall(object sender, string requestXML)
        {
            // Parse errors and handler errors are split below: core exceptions are logged and
            // swallowed, while any other exception is logged and rethrown to the caller.
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(requestXML);

                // The request XML must have a root "call" element, or this line throws. The first
                // child's text picks the route, so "toolCall" requests never reach the Flash
                // request handler.
                var arguments = doc.SelectSingleNode("call").ChildNodes;
                if (arguments.Count > 0 && arguments[0].InnerText == "toolCall")
                {
                    _toolsCallsProxy.Call(requestXML, () => ToolTraffic(doc, arguments));
                    return;
                }

                var request = new CFlashRequest(requestXML);

                // Any request whose name contains "login" is rewritten once a validation response
                // is stored, so the handler gets a pre-validated login.
                if (request.Name.Contains("login") &&
                    SwitchToFlashDriverEventArgs != null &&
                    !string.IsNullOrEmpty(SwitchToFlashDriverEventArgs.OriginalValidationResponse))
                {
                    request = CreateValidatedLoginRequest(request);
                }

                _flashCommunications.HandleRequest(request);

                // After a shutdown request the lock state follows the comms layer: locked stays
                // locked and unlocked stays unlocked, both applied softly.
                if (request.Name.Contains("shutDown"))
                {
                    SetSecureClientLockingMode(
                        _commsLayerHandler.IsLockedMode ?
                            ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked :
                            ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked,
                        ZALNOLIA.Surpass.SecureClient.Enums.LockingState.Soft);
                }
                else if (request.Name == "lockDown")
                {
                    // The raw XML is searched for the text, so "lockDownEnabled" anywhere in the
                    // request, argument or value, selects hard lock; otherwise a hard unlock is
                    // applied.
                    if (requestXML.Contains("lockDownEnabled"))
                    {
                        SetSecureClientLockingMode(ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked, ZALNOLIA.Surpass.SecureClient.Enums.LockingState.Hard);
                    }
                    else
                    {
                        SetSecureClientLockingMode(ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked, ZALNOLIA.Surpass.SecureClient.Enums.LockingState.Hard);
                    }

                    // Repaints at once so the new lock state shows before the handler returns.
                    Update();
                }
                else if (request.Name == "showNotification")
                {
                    var title = request.Arguments.GetStringArg("title");
                    var message = request.Arguments.GetStringArg("message");
                    var timeout = 500;
                    // The timeout text is parsed as an integer and given to the tray balloon as
                    // its display time.
                    int.TryParse(request.Arguments.GetStringArg("timeout"), out timeout);

                    ShowNotification(title, message, timeout);
                }
            }
            catch (CCoreException ex)
            {
                _logger.LogCriticalError(ex.Message, "SecureClientForm", "FlashCallReceived");
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError(ex.Message, "SecureClientForm", "FlashCallReceived");
                throw;
            }
        }

        /// <summary>
        /// Returns the MD5 digest of the UTF-7 bytes as lowercase hex, two digits per byte, so the
        /// result is 32 characters; a byte of 10 becomes "0a".
        /// </summary>
        public string HashStringNoSalt(string hashThis)
        {
            var md5 = new MD5CryptoServiceProvider();

            var hasher = new UTF7Encoding();

            var byteSourceText = md5.ComputeHash(hasher.GetBytes(hashThis));

            var byteHash = string.Empty;
            foreach (var b in byteSourceText)
            {
                byteHash += string.Format("{0:x2}", b);
            }

            return byteHash;
        }

        /// <summary>
        /// Starts the lock down.
        /// </summary>
        public bool StartLockDown()
        {
            _logger.LogDebugEvent("Begin", "SecureClientForm", "StartLockDown");

            bool startLockDownReturnValue = false;

            // The lock keeps start and stop from running at once; a second start while locked
            // returns false and changes nothing.
            lock (_lockdownLocker)
            {
                if (_lockedDown == ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked)
                {
                    startLockDownReturnValue = false;
                }
                else
                {
                    // Profile shortcuts are handed to lockdown before it starts, so they apply
                    // from the first moment.
                    if (_localExam != null &&
                             _localExam.StyleProfileManifest.ContentManifest.ProfileShortcuts != null)
                    {
                        var shortcuts = _localExam.StyleProfileManifest.ContentManifest.ProfileShortcuts.Shortcuts
                            .Select(s => new ShortCut { Keys = s.Keys }).ToList();
                        LockDown.setShortCutsList(shortcuts);
                    }

                    LockDown.startLockDown();

                    // The comms layer is told about the lock before anti-cheat and invigilation
                    // start, and the shutdown handling in SecureClientUI_FlashCall reads this
                    // flag.
                    _commsLayerHandler.IsLockedMode = true;
                    StartAntiCheat();

                    _lockedDown = ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked;
                    startLockDownReturnValue = true;

                    // The process invigilator starts last, after the mode is recorded as Locked.
                    _processInvigilator.Start();
                }
            }//lock

            return startLockDownReturnValue;
        }

        /// <summary>
        /// Initialise the synchroniser for resource synchronisation
        /// </summary>
        public void InitSynchronizeController()
        {
            // The config pairs the master connection from the command line with the shared
            // connection instance; the third value is left null.
            var syncControllerConfigObject = new CSyncControllerConfigObject(_commandLineArgs.MasterConnection, CConnection.GetInstance(), null);

            _syncController = new CSyncController(_serviceFactory, syncControllerConfigObject, _styleProfileController, _commandLineArgs.ByodEnabled);
            // The comms layer gets the controller before the runner starts, so it can reach it for
            // sync work.
            _commsLayerHandler.SyncController = _syncController;
            _syncController.StartRunner();
        }

        /// <summary>
        /// Start the anti cheat controller on a seperate thread
        /// </summary>
        public void StartAntiCheat()
        {
            // BeginInvoke queues Start and returns at once; its result is never collected, so this
            // method does not wait for anti-cheat to start.
            new AntiCheatController(_antiCheatController.Start).BeginInvoke(null, null);
        }

        /// <summary>
        /// Stop the anti cheat controller
        /// </summary>
        public void StopAntiCheat()
        {
            _antiCheatController.Stop();
        }

        public void HideMinimizedExternalTools()
        {
            _externalToolManager.HideMinimizedExternalTool();
        }

        public void ToolPopup_Closed(string popupId)
        {
            // Only the first popup with a matching Id is logged and removed. A popupClosed message
            // is sent even if none matched.
            for (int i = 0; i < _externalToolPopupForms.Count; i++)
            {
                var current = _externalToolPopupForms[i];
                if (current.MetaData.Id != popupId) continue;

                ToolPopup_LogCandidateEvent(current.MetaData, "Closed");
                _externalToolPopupForms.RemoveAt(i);
                break;
            }

            ActionTraffic("popupClosed", popupId);
        }

        public void ToolPopup_LogCandidateEvent(ExternalToolMetaData metaData, string message)
        {
            ToolPopup_LogCandidateEvent(metaData, message, EExamLogEventTypeArgs.CandidateUIEvent);
        }

        public override void AttachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
            // Forwards to the local exam, so handlers fire when the exam opens an attachment.
            _localExam.AttachmentOpen += attachmentOpenEventHandler;
        }

        public override void DetachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
            _localExam.AttachmentOpen -= attachmentOpenEventHandler;
        }

        /// <summary>
        /// Hides the base Dispose. It starts a background wait for outstanding calls, which then
        /// runs DisposeAndClose on the UI thread.
        /// </summary>
        public new void Dispose()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;

            Task.Run(new Action(WaitForFlashCallsAndClose), cancellationToken);
            // The timer starts after Task.Run, so a task that is already running keeps going until
            // the counter reaches zero.
            cancellationTokenSource.CancelAfter(CancellationTokenSourceWaiting);
        }

        #endregion

        #region Function Overrides

        /// <summary>
        /// Override the form closing to ask for confimation.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // With Flash comms disabled the method returns before any check, leaving the close
            // uncancelled and skipping monitor shutdown and base handling.
            if (DisableFlashComms)
            {
                return;
            }

            // During a BYOD log-off this close is cancelled and replaced by the full exit path,
            // which kills launched processes first.
            if (shouldBeCloseSecureClient)
            {
                e.Cancel = true;
                ExitApplication(false);
            }
            else
            {
                // While locked, a close that no exit path has approved is cancelled, so the user
                // cannot close the exam window.
                if (!m_exitQuit && _lockedDown == ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked)
                {
                    e.Cancel = true;
                    return;
                }

                if (m_closing == false)
                {
                    var closeConfirmForm = new SecureClientCloseConfirmForm(_commandLineArgs.ByodEnabled);
                    // The dialog is skipped once a close has been submitted. On yes, cleanup runs
                    // and a second Close is queued; that second pass finds m_closing set and goes
                    // straight to the monitor shutdown below.
                    if (m_closeSubmitted || closeConfirmForm.ShowDialog() == DialogResult.Yes)
                    {
                        m_closeSubmitted = true;
                        m_closing = true;
                        CleanupJunkOnExit(true);
                        BeginInvoke(new Action(Close));
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Reached only by closes that were not cancelled above; both monitors are stopped
            // before the base class finishes closing.
            _secureClientSystemMonitor.StopSystemEventMonitor();
            _desktopProcessManager.StopProcessMonitor();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Override the wndproc method to detect the Windows Shutdown comming in.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // On log-off or shutdown, the event is logged with this type and method name, and
            // m_exitQuit is set so OnFormClosing no longer blocks a locked window.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                const string logonSessionMessage = "WM_QUERYENDSESSION : log off is being requested";
                var payload = new Dictionary<string, object>
                {
                    { this.GetType().FullName, MethodBase.GetCurrentMethod().Name }
                };
                LogUserInteractionEvent(logonSessionMessage, payload, EExamLogEventTypeArgs.CandidateUIEvent);

                // Only BYOD sessions switch to the full exit path; other sessions only mark the
                // exit as allowed.
                if (_commandLineArgs.ByodEnabled)
                {
                    shouldBeCloseSecureClient = true;
                }

                m_exitQuit = true;
            }
            else if (m.Msg == WM_WINDOWPOSCHANGING)
            {
                _attachmentController.HideMinimizedAttachments();
                HideMinimizedExternalTools();
            }

            // Every message, handled or not, still reaches the base procedure.
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit interface member so callers that hold only ISecureclientForm can marshal
        /// delegates onto this form's thread.
        /// </summary>
        IAsyncResult ISecureclientForm.BeginInvoke(Delegate method)
        {
            return BeginInvoke(method);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a validateLogin request whose arguments are the keycode, the session token and
        /// the stored validation response as Base64 of its UTF-8 bytes; the text "ok" would become
        /// "b2s=".
        /// </summary>
        private CFlashRequest CreateValidatedLoginRequest(CFlashRequest request)
        {
            var doc = new XmlDocument();

            XmlElement requestElement = doc.CreateElement("request");
            doc.AppendChild(requestElement);

            XmlElement keycodeElement = doc.CreateElement("arg");
            keycodeElement.SetAttribute("name", "keycode");
            XmlText keycodeText = doc.CreateTextNode(request.Arguments.GetStringArg("keycode"));
            keycodeElement.AppendChild(keycodeText);
            requestElement.AppendChild(keycodeElement);

            XmlElement sessionTokenElement = doc.CreateElement("arg");
            sessionTokenElement.SetAttribute("name", "sessionToken");
            XmlText sessionTokenText = doc.CreateTextNode(request.Arguments.GetStringArg("sessionToken"));
            sessionTokenElement.AppendChild(sessionTokenText);
            requestElement.AppendChild(sessionTokenElement);

            XmlElement validationResponseElement = doc.CreateElement("arg");
            validationResponseElement.SetAttribute("name", "validationResponse");
            string validationResponseValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(SwitchToFlashDriverEventArgs.OriginalValidationResponse));
            XmlText validationResponseText = doc.CreateTextNode(validationResponseValue);
            validationResponseElement.AppendChild(validationResponseText);
            requestElement.AppendChild(validationResponseElement);

            // The request name lives on a separate document's root, while the arguments are parsed
            // from the first document by CFlashArguments.
            var responseDoc = new XmlDocument();

            XmlElement reqElem = responseDoc.CreateElement("request");
            reqElem.SetAttribute("name", "validateLogin");

            responseDoc.AppendChild(reqElem);

            return new CFlashRequest(responseDoc.OuterXml)
            {
                Arguments = new CFlashArguments(doc.OuterXml, true)
            };
        }

        private void OnLoadSecureClient(object sender, EventArgs e)
        {
            SecureClientFormLoad();
        }

        /// <summary>
        /// Any session-state change ends the application without the confirmation step.
        /// </summary>
        private void OnSystemSessionStateChanged(object sender, EventArgs e)
        {
            ExitApplication(false);
        }

        private void LogUserInteractionEvent(string message, Dictionary<string, object> payload, EExamLogEventTypeArgs eventType)
        {
            // Interaction events are written only once a keycode is set, so events before login
            // are not logged.
            if (_localExam.Keycode != string.Empty)
            {
                _localExam.SetUpUserInteractionLogEvent(XmlHelper.GetResponseXml(message, payload), eventType);
            }
        }

        private Control GetHtmlDeliveryEngineControl()
        {
            return _htmlDeliveryEngineControl;
        }

        /// <summary>
        /// Calls to this method are dropped unless the DEBUG symbol is defined; when they run, the
        /// form is hard-unlocked.
        /// </summary>
        [Conditional("DEBUG")]
        private void ApplyTestConfiguration()
        {
            SetSecureClientLockingMode(ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked, ZALNOLIA.Surpass.SecureClient.Enums.LockingState.Hard);
        }

        private void InitializeLayout()
        {
            try
            {
                // Builds the split layout around the delivery-engine panel. Any failure is logged
                // and shown, and then the form closes.
                UpdateSplitContainer(_popUpOwner, _secureClientUISettings, GetHtmlDeliveryEngineControl(), _secureClientUISettings, _commandLineArgs);

                Resize += SecureClientForm_Resize;
                LocationChanged += SecureClientForm_LocationChanged;
            }
            catch (TypeInitializationException ex)
            {
                // issue with a service not have configured lifetime
                _logger.LogException(ex, "SecureClientForm", "LoadPage");
                MessageBox.Show(ex.Message);
                Close();
            }
            catch (CCoreException ex)
            {
                _logger.LogException(ex, "SecureClientForm", "LoadPage");
                MessageBox.Show(ex.Message);
                Close();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "LoadPage");
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        /// <summary>
        /// While locked, any attempt to restore or minimise is undone by maximising again.
        /// </summary>
        private void SecureClientForm_Resize(object sender, EventArgs e)
        {
            if (_lockedDown == ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Locked && WindowState != FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        private void SetLanguageInformation()
        {
            // The language is passed on only if one was given or the language is fixed, so the
            // comms layer keeps its default otherwise.
            if (_commandLineArgs.Language.Length > 0 || _commandLineArgs.LangFixed)
            {
                _commsLayerHandler.SetLanguage(_commandLineArgs.Language, _commandLineArgs.LangFixed);
            }
        }

        private void InitInviligilateFormForDashboard(string username, string token, bool show = true)
        {
            try
            {
                _logger.LogDebugEvent("Starting", "SecureClientForm", "InitInviligilateFormForDashboard");

                // The field is cleared first, so every call builds a new browser form and
                // subscribes the logout, download and token handlers to it.
                _secureAssessWebBrowserForm = null;

                if (_secureAssessWebBrowserForm == null)
                {
                    _logger.LogDebugEvent("Initialising InviligilateMainForm", "SecureClientForm", "InitInviligilateFormForDashboard");

                    // An empty command-line language is passed as null.
                    string language = null;
                    if (_commandLineArgs.Language.Length > 0)
                    {
                        language = _commandLineArgs.Language;
                    }

                    _secureAssessWebBrowserForm = new SecureAssessWebBrowserForm(
                        username,
                        token,
                        _htmlTemplateGenerator,
                        _commandLineArgs.ByodEnabled,
                        _constants,
                        language);

                    _secureAssessWebBrowserForm.LogOut += HandleLogoutClick;
                    _secureAssessWebBrowserForm.m_downloadClick += DownloadMethod;
                    _secureAssessWebBrowserForm.TokenDeath += OnTokenDeath;
                }

                _logger.LogDebugEvent("Setting Window State to Normal", "SecureClientForm", "InitInviligilateFormForDashboard");

                // The window is set to normal in both cases; with show false the caller decides
                // when it appears.
                _secureAssessWebBrowserForm.WindowState = FormWindowState.Normal;
                if (show)
                {
                    _secureAssessWebBrowserForm.Show();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "InitInviligilateFormForDashboard");

                MessageBox.Show(string.Join(Environment.NewLine,
                        global::SecureClient.Common.Localization.Localization.InvigilateScreenLoadingFailed,
                        global::SecureClient.Common.Localization.Localization.RestartSecureClient),
                    global::SecureClient.Common.Localization.Localization.Error);
            }
        }

        private void OnRequestSecureClientPdfReportWindow(bool isTopMost)
        {
            // The flag is inverted: a request for the report to be topmost makes this form not
            // topmost, so the report can appear above it.
            InvokeOnUiThread(() => TopMost = !isTopMost);
        }

        /// <summary>
        /// When the token expires, the dashboard is hidden and then the admin login screen is
        /// shown.
        /// </summary>
        private void OnTokenDeath()
        {
            HandleLogoutClick();
            _adminCommsLayerHandler.ShowAdminLogInScreen();
        }

        private void DownloadMethod(string username, string list)
        {
            // The download runs on another thread through BeginInvoke, so the UI thread is not
            // blocked and no result is collected.
            var downloadCallback = new ExamsDownloader(_adminCommsLayerHandler.DownloadExamsFromSecureAssess);

            _logger.LogDebugEvent("Downloading exams", "SecureClientForm", "DownloadMethod");
            downloadCallback.BeginInvoke(username, list, null, null);
        }

        private void HandleLogoutClick()
        {
            _logger.LogDebugEvent("Hide Inviligilator form", "SecureClientForm", "HandleLogoutClick");

            _secureAssessWebBrowserForm.Hide();
            // Pumps pending messages so the hide takes effect before control returns.
            System.Windows.Forms.Application.DoEvents();
        }

        private void ActionTraffic(string method, params object[] parameters)
        {
            // Argument types must be one of these; any other type, or a null argument, makes the
            // lookup throw before anything is sent.
            var types = new Dictionary<Type, string>
            {
                { typeof(byte), "byte" },
                { typeof(bool), "bool" },
                { typeof(char), "char" },
                { typeof(int), "int" },
                { typeof(float), "float" },
                { typeof(double), "double" },
                { typeof(string), "string" },
            };

            var arguments = new StringBuilder();
            var argumentList = parameters;

            for (var i = 0; i < argumentList.Length; i++)
            {
                var argument = argumentList[i];
                var typeName = types[argument.GetType()];

                arguments.AppendFormat(", {{ type: '{0}', value: '{1}' }}", typeName, argument);
            }

            // For example ActionTraffic("popupClosed", "p1") yields "{ id: 'popupClosed' , { type:
            // 'string', value: 'p1' } }".
            string data = string.Format("{{ id: '{0}' {1} }}", method, arguments.ToString());

            OnReturnData(data);
        }

        private void OnRemoteDesktopConnected()
        {
            // The detection is logged only when an exam keycode is set, but the application exits
            // either way.
            if (_localExam.Keycode != string.Empty)
            {
                _localExam.SetUpUserInteractionLogEvent("Remote desktop connection detected", EExamLogEventTypeArgs.SystemMessage);
            }

            ExitApplication(false);
        }

        /// <summary>
        /// Off the UI thread the action is queued and this returns without waiting; on the UI
        /// thread it runs at once.
        /// </summary>
        private void InvokeOnUiThread(MethodInvoker action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
                return;
            }

            action.Invoke();
        }

        private void OnReturnData(string data)
        {
            if (DisableFlashComms)
            {
                return;
            }

            try
            {
                // The counter goes up and down inside the same UI-thread action, so
                // WaitForFlashCallsAndClose sees zero again once the queued action has run.
                InvokeOnUiThread(() =>
                {
                    _flashMethodCallCount++;
                    _flashMethodCallCount--;
                });
            }
            catch (COMException ex)
            {
                _logger.LogException(ex, "SecureClientForm", "OnReturnData");
                _logger.LogDebugEvent(data, "SecureClientForm", "OnReturnData");
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "OnReturnData");
                _logger.LogCriticalError(data, "SecureClientForm", "OnReturnData");
                InvokeOnUiThread(() => Show());
            }
        }

        private void OnLaunchAudioSettings(string resultFor)
        {
            // Opens the system audio settings with this window's handle; the resultFor argument is
            // not used.
            _helperMethods.LaunchAudioSettings(_desktopProcessManager, Handle);
        }

        /// <summary>
        /// Maps the delivery layer's exit type to a close path; after any of them, local logs stop
        /// syncing to central.
        /// </summary>
        private void OnRaiseQuit(EExitType exitType, string selectedOption)
        {
            switch (exitType)
            {
                case EExitType.Quit:
                    DoQuitResponse(false, selectedOption);
                    break;
                case EExitType.ReStart:
                    ThinOSRestart();
                    break;
                case EExitType.Finish:
                    // A finish with restart-on-exit starts a new client process after closing;
                    // without it, the finish is a plain quit that keeps the sync controller alive.
                    if (_commandLineArgs.RestartOnExit)
                    {
                        FinishAndRestart();
                    }
                    else
                    {
                        DoQuitResponse(true, "");
                    }
                    break;
            }

            CandidateInteractionLogsHandler.SyncLocalLogsToCentral = false;
        }

        private void FinishAndRestart()
        {
            // Marks the exit as allowed so OnFormClosing will not cancel it while locked, then
            // closes with restart requested.
            m_exitQuit = true;
            CloseSecureClient(true, false, "");
        }

        private void ThinOSRestart()
        {
            // Cleanup runs without its closing step, the sync controller is disposed, and the
            // application restarts itself through WinForms.
            CleanupJunkOnExit(false);

            if (_syncController != null)
            {
                _syncController.Dispose();
            }

            System.Windows.Forms.Application.Restart();
        }

        /// <summary>
        /// Hooked event, runs when a quit response is received.
        /// </summary>
        private void DoQuitResponse(bool exit = false, string selectedOption = "")
        {
            m_exitQuit = true;

            // The sync controller and taskbar are handled only when no battery keycodes remain;
            // with keycodes left, CloseSecureClient moves to the next one instead of closing.
            if (!_commandLineArgs.MultipleKeyCodes.KeyCodes.Any())
            {
                // A finish (exit true) keeps the sync controller, so cleanup on exit can still use
                // it.
                if (_syncController != null && !exit)
                {
                    _syncController.Dispose();
                }

                _helperMethods.ShowHideTaskBar(true);
            }

            CloseExternalToolsOnUiThread();
            CloseSecureClient(false, false, selectedOption);
        }

        /// <summary>
        /// Starts escape lockdown sequence.
        /// </summary>
        private void EscapeLockdown()
        {
            // Hooked to the lockdown's escape key combination; the request is logged if a keycode
            // is set, and the user must confirm before exit.
            if (_localExam.Keycode != string.Empty)
            {
                _localExam.SetUpUserInteractionLogEvent("Exit confirmation triggered", EExamLogEventTypeArgs.CandidateUIEvent);
            }

            if (MessageBox.Show(this, global::SecureClient.Common.Localization.Localization.ExitConfirmationMessage, global::SecureClient.Common.Localization.Localization.ExitConfirmationTitle, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                ExitApplication(true);
            }
        }

        /// <summary>
        /// Kill the launched processes and close the application.
        /// </summary>
        private void ExitApplication(bool exitSequenceConfirmed)
        {
            // Launched processes are killed before closing. Passing exitSequenceConfirmed through
            // lets a confirmed exit skip the next battery keycode.
            _desktopProcessManager.KillLaunchedProcesses();

            m_exitQuit = true;
            CloseSecureClient(false, exitSequenceConfirmed, "");
        }

        private ProcessStartInfo GetProcessStartInfo()
        {
            // The relative file name is resolved from the process's current directory. For
            // language "en" with language fixed, the arguments become "-restart -lang=en
            // -lang_fixed=true ".
            var processInfo =
                new ProcessStartInfo
                {
                    FileName = "SecureClient.exe",
                    Arguments = "-restart "
                };
            if (_commandLineArgs.Language.Length > 0)
            {
                processInfo.Arguments = processInfo.Arguments + "-lang=" + _commandLineArgs.Language + " ";
            }
            if (_commandLineArgs.LangFixed)
            {
                processInfo.Arguments += "-lang_fixed=true ";
            }
            if (_commandLineArgs.LocalURL.Length > 0)
            {
                processInfo.Arguments = processInfo.Arguments + "-localURLAddress=" + _commandLineArgs.LocalURL + " ";
            }
            if (_commandLineArgs.MaxPoolTimeForSection)
            {
                processInfo.Arguments += "-MaxPoolTimeForSection=true ";
            }
            // UseShellExecute must be false for standard output redirection to be allowed.
            processInfo.UseShellExecute = false;
            processInfo.CreateNoWindow = true;
            processInfo.RedirectStandardOutput = true;
            return processInfo;
        }

        /// <summary>
        /// Each step has its own try block, so a failure in one is logged and the later steps still
        /// run.
        /// </summary>
        private void CleanupJunkOnExit(bool exiting)
        {
            try
            {
                StopAntiCheat();

                // Close open attachments
                _attachmentController.KillAttachmentsBeforeApplicationExit();

                // clear clipboards
                Clipboard.ClearClipboardText();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "CleanupJunkOnExit");
                Console.WriteLine(ex.Message);
            }

            // stop the lock down
            try
            {
                // The escape handler is removed before lockdown stops, and the static reference is
                // cleared afterwards.
                LockDown.CtrlAltBLPressed -= EscapeLockdown;
                StopLockDown();
                LockDown = null;
                SecureClientExtensions.LockdownModeSwitcher(this, _helperMethods,
                    ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked,
                    ZALNOLIA.Surpass.SecureClient.Enums.LockingState.None,
                    _commsLayerHandler);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "CleanupJunkOnExit");
                Console.WriteLine(ex.Message);
            }

            // kill the _comms layer
            try
            {
                // All comms subscriptions are removed before the comms threads are killed and the
                // handler disposed, so no late event reaches this form.
                if (_commsLayerHandler != null)
                {
                    _commsLayerHandler.ReturnData -= OnReturnData;
                    _commsLayerHandler.RaiseQuit -= OnRaiseQuit;
                    _adminCommsLayerHandler.RequestSecureClientWindow -= CommsLayerHandler_RequestSecureClientWindow;
                    _adminCommsLayerHandler.RequestSecureClientPdfReportWindow -= OnRequestSecureClientPdfReportWindow;
                    _commsLayerHandler.RequestSecureClientScoreReportWindow -= OnRequestSecureClientScoreReport;
                    _secureClientSystemMonitor.SessionStateChanged -= OnSystemSessionStateChanged;
                    _commsLayerHandler.killAllThreads(exiting);
                    _commsLayerHandler.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "CleanupJunkOnExit");
                Console.WriteLine(ex.Message);
            }

            try
            {
                if (_secureAssessWebBrowserForm != null)
                {
                    _secureAssessWebBrowserForm.LogOut -= HandleLogoutClick;
                    _secureAssessWebBrowserForm.m_downloadClick -= DownloadMethod;
                    _secureAssessWebBrowserForm.TokenDeath -= OnTokenDeath;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "CleanupJunkOnExit");
                Console.WriteLine(ex.Message);
            }

            try
            {
                if (_remoteDesktopMonitor != null)
                {
                    _remoteDesktopMonitor.RemoteDesktopHasBeenConnected -= OnRemoteDesktopConnected;
                    _remoteDesktopMonitor.Stop();
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "CleanupJunkOnExit");
                Console.WriteLine(ex.Message);
            }

            // When exiting, cleanup ends in CloseSecureClient, which may still move to the next
            // battery keycode instead of closing.
            if (exiting)
            {
                CloseSecureClient(false, false, "");
            }
        }

        /// <summary>
        /// Stop the lock down mode
        /// </summary>
        /// <returns></returns>
        private bool StopLockDown()
        {
            _logger.LogDebugEvent("Begin", "SecureClientForm", "StopLockDown");

            bool stopLockDownReturnValue = false;

            lock (_lockdownLocker)
            {
                // Any mode other than Unlocked counts as locked, so a stop after a partial lock
                // still tears everything down; the method returns true only when something was
                // stopped.
                if (_lockedDown != ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked)
                {
                    LockDown.stopLockDown();

                    _lockedDown = ZALNOLIA.Surpass.SecureClient.Enums.LockingMode.Unlocked;
                    _commsLayerHandler.IsLockedMode = false;
                    // Clearing the main-form reference happens together with the unlock, before
                    // invigilation and anti-cheat stop.
                    _mainFormInfo.SetForm(null);
                    _processInvigilator.Stop();
                    StopAntiCheat();
                    stopLockDownReturnValue = true;
                }
            }//lock

            return stopLockDownReturnValue;
        }

        /// <summary>
        /// Hide or show the close button.
        /// </summary>
        /// <param name="show"></param>
        private void ShowCloseButton(bool show)
        {
            // Fetches this window's system menu and passes 0x0 to show or 0x3 to hide, both for
            // menu item 0xF060.
            IntPtr systemMenu = _helperMethods.GetSystemMenu(this.Handle, false);
            if (show)
                _helperMethods.EnableMenuItem(systemMenu, 0xF060, 0x0);
            else
                _helperMethods.EnableMenuItem(systemMenu, 0xF060, 0x3);
        }

        private void SecureClientForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // HTML-hosted forms skip all of this, so comms events, sync and the Flash handler
                // are never set up for them.
                if (_isHtmlCall)
                {
                    return;
                }

                _commandLineArgs.IsFlashMode = true;

                // Listen to the return data event from the delivery layer.
                _commsLayerHandler.ReturnData += OnReturnData;
                _commsLayerHandler.RaiseQuit += OnRaiseQuit;
                _commsLayerHandler.LaunchAudioSettingsControl += OnLaunchAudioSettings;
                _commsLayerHandler.AssessmentDeliveryPath = _assessmentDeliveryPath;

                _commsLayerHandler.RequestSecureClientScoreReportWindow += OnRequestSecureClientScoreReport;
                _adminCommsLayerHandler.RequestSecureClientWindow += CommsLayerHandler_RequestSecureClientWindow;
                _adminCommsLayerHandler.RequestSecureClientPdfReportWindow += OnRequestSecureClientPdfReportWindow;
                _adminCommsLayerHandler.ReturnData += OnReturnData;
                _adminCommsLayerHandler.AssessmentDeliveryPath = _assessmentDeliveryPath;

                // Built only after all subscriptions are in place; SecureClientUI_FlashCall uses
                // it for every non-tool request.
                _flashCommunications = new CFlashCommunications(_commsLayerHandler, _adminCommsLayerHandler, _commandLineArgs);
                _commsLayerHandler.OnSwitchToAdminDriverEvent += SwitchToAdminDriver;

                // Sync starts here, which CloseSecureClient's cleanup step depends on.
                InitSynchronizeController();
                Clipboard.ClearClipboardText();

                LockDown.CtrlAltBLPressed += EscapeLockdown;
                SetLanguageInformation();

                CClientInformation.m_WebMode = "FLASH";
                // Hiding the splash is one of the last steps, after wiring and sync start have
                // succeeded.
                splashImage.Visible = false;
                StartAntiCheat();
            }
            catch (TypeInitializationException ex)
            {
                _logger.LogException(ex, "SecureClientForm", "SecureClientForm_Shown");
                MessageBox.Show(ex.Message);
                Close();
            }
            catch (CCoreException ex)
            {
                _logger.LogException(ex, "SecureClientForm", "SecureClientForm_Shown");
                MessageBox.Show(ex.Message);
                Close();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "SecureClientForm_Shown");
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        #region Event Callback Handlers (Admin Console)

        private void SwitchToAdminDriver(SwitchToAdminDriverEventArgs switchToAdminDriverEventArgs)
        {
            // Any switch request opens the admin console with this form; the event details are not
            // used.
            _adminConsoleFormCreator.LaunchAdminConsole(this);
        }

        internal void OnRequestSecureClientScoreReport(bool isTop, string response, string styleProfileHTML)
        {
            // The report dialog blocks this handler until it is closed; its Quit event sends a
            // closeScoreReport request.
            TopMost = isTop;
            _reportForm = new StyleProfileReportWebBrowserForm(response, styleProfileHTML, _htmlTemplateGenerator, _commandLineArgs.ByodEnabled);
            _reportForm.Quit += OnExitApp;
            _reportForm.ShowDialog();
        }

        private void OnExitApp()
        {
            // Unsubscribes first so a second Quit from the same report does nothing here.
            _reportForm.Quit -= OnExitApp;

            _flashCommunications?.HandleRequest(new CFlashRequest("<request action=\"closeScoreReport\" />"));
        }
        #endregion

        #region Application Shutdown

        /// <summary>
        /// Moves on to the next keycode of a battery or starts closing the application.
        /// </summary>
        private void CloseSecureClient(bool restartInitialRun, bool exitSequenceConfirmed, string selectedOption = "")
        {
            // The closing step is logged only when a keycode is set; external tools and stale
            // processes are cleaned up in every case.
            if (_localExam.Keycode != string.Empty)
            {
                _localExam.SetUpUserInteractionLogEvent("SecureClient closing", EExamLogEventTypeArgs.SystemMessage);
            }

            m_closeSubmitted = true;
            CloseExternalToolsOnUiThread();
            _localExam.CleanPreviouslyRunningProcess(null);

            // With battery keycodes left and no confirmed exit, the first keycode becomes current
            // and is removed from the list. The layout is rebuilt for it, and the method returns
            // without closing.
            if (!exitSequenceConfirmed && _commandLineArgs.MultipleKeyCodes.KeyCodes.Count > 0)
            {
                _commandLineArgs.KeyCode = _commandLineArgs.MultipleKeyCodes.KeyCodes[0].Keycode;
                _commandLineArgs.CurrentKeycodeParams = _commandLineArgs.MultipleKeyCodes.KeyCodes[0];
                // Choosing continue carries the first keycode's candidate-detail suppression over
                // to the next keycode.
                if (selectedOption.ToLower() == "continue")
                {
                    _commandLineArgs.CurrentKeycodeParams.SuppressCandidateDetails = _commandLineArgs.FirstKeycodeParams.SuppressCandidateDetails;
                }

                _commandLineArgs.MultipleKeyCodes.KeyCodes.RemoveAt(0);

                MultipleKeycodeService.UpdateOrInsertBatteryTestSessionCurrentKeycode(_commandLineArgs.KeyCode);
                RemoveSplitContainer(_popUpOwner, GetHtmlDeliveryEngineControl());
                UpdateSplitContainer(_popUpOwner, _secureClientUISettings, GetHtmlDeliveryEngineControl(), _secureClientUISettings, _commandLineArgs);
                return;
            }

            _restartInitialRunRequired = restartInitialRun;

            // Cleanup runs only when enabled and not already started. If the sync controller does
            // not start it, the form closes at once instead of waiting for the callback.
            var cleanupRequired = ConstantsFactory.GetConstants().CLEANUP_ON_EXIT_ENABLED && !_cleanupOnExitTriggered;
            if (cleanupRequired)
            {
                if (_localExam != null && !string.IsNullOrEmpty(_localExam.Keycode))
                {
                    _localExam.RemoveCurrentTestFiles();
                }

                // ensure that splash image will be visible as soon as possible
                if (splashImage.InvokeRequired)
                {
                    // The splash panel is only shown here when the call is off its UI thread; on
                    // the UI thread it is left as it is.
                    splashImage.Invoke(new MethodInvoker(() => splashImage.Visible = true));
                }

                _logger.LogEvent("Triggering cleanup on exit", "SecureClientForm", "CloseSecureClient");
                _cleanupOnExitTriggered = _syncController.TriggerCleanup(true, OnCleanupOnExitCompleted);
            }

            if (!cleanupRequired || !_cleanupOnExitTriggered)
            {
                Task.Factory.StartNew(() => CloseForm(restartInitialRun));
            }

            // The stored current keycode is deleted whichever close route was taken.
            MultipleKeycodeService.DeleteBatteryTestSessionCurrentKeycode();
        }

        private void OnCleanupOnExitCompleted(object sender, EventArgs e)
        {
            _logger.LogEvent("Cleanup on exit completed", "SecureClientForm", "OnCleanupOnExitCompleted");

            // Unsubscribes from the job runner that raised the event, then closes with the restart
            // flag saved by CloseSecureClient.
            var jobRunner = sender as ISyncJobRunner;
            if (jobRunner != null)
            {
                jobRunner.CleanupOnExitCompletedEvent -= OnCleanupOnExitCompleted;
            }

            Task.Factory.StartNew(() => CloseForm(_restartInitialRunRequired));
        }

        private void CloseForm(bool restartInitialRun)
        {
            // Attachments are killed on the calling thread and, after marshalling, again on the UI
            // thread.
            _attachmentController.KillAttachmentsBeforeApplicationExit();

            if (InvokeRequired)
            {
                BeginInvoke(new CloseDelegate(CloseForm), restartInitialRun);
                return;
            }

            splashImage.Visible = false;

            // The new process starts before this form closes, so the restarted client gets the
            // same language, URL and pool-time arguments.
            if (restartInitialRun)
            {
                RestartSecureClient();
            }

            _logger.LogDebugEvent("Closing form", "SecureClientForm", "CloseForm");
            Close();
        }

        private void RestartSecureClient()
        {
            _logger.LogDebugEvent("Restarting application", "SecureClientForm", "RestartSecureClient");

            try
            {
                // A failure to start the process is logged as critical, and the form still closes.
                new Process { StartInfo = GetProcessStartInfo() }.Start();
            }
            catch (Win32Exception ex)
            {
                _logger.LogCriticalError(ex.Message, "SecureClientForm", "RestartSecureClient");
            }
        }

        private void WaitForFlashCallsAndClose()
        {
            // Blocks this background thread, polling every 500 ms, until no return-data action is
            // pending.
            while (_flashMethodCallCount != 0)
            {
                Task.Delay(FlashMethodCallWaiting).Wait();
            }

            // Invoke waits while the UI thread runs the dispose and close.
            Invoke(new Action(DisposeAndClose));
        }

        private void DisposeAndClose()
        {
            // Cleanup with exiting false avoids a second route through CloseSecureClient before
            // the base dispose and close.
            CleanupJunkOnExit(false);
            base.Dispose();
            Close();
        }
        #endregion

        #region Notifications

        private void ShowNotification(string title, string message, int timeout)
        {
            // The tray icon is shown just for the balloon; the balloon's click and close handlers
            // hide it again.
            m_notifyIcon.Visible = true;
            m_notifyIcon.BalloonTipTitle = title;
            m_notifyIcon.BalloonTipText = message;
            m_notifyIcon.ShowBalloonTip(timeout);
        }

        private void NotifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            m_notifyIcon.Visible = false;
        }

        private void NotifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            m_notifyIcon.Visible = false;
        }
        #endregion

        #region External Tools

        /// <summary>
        /// Returns whether a tool ended up open. Any exception, including an unknown toolType for
        /// Enum.Parse, is logged and returns false, because the flag was reset at the start.
        /// </summary>
        private bool OnLaunchExternalTool(string toolType, string toolFileName, bool isLocalUse)
        {
            try
            {
                _popupOpen = false;

                var type = (ToolType)Enum.Parse(typeof(ToolType), toolType);
                // A file that maps to the document editor overrides the requested tool type.
                if (ExternalToolDataHelper.ContainsTools(toolFileName) && ExternalToolDataHelper.IsDocumentEditorToolType(toolFileName))
                {
                    type = ToolType.DocumentEditor;
                }

                var settings = ToolPopupSettingsFactory.CreatePopupSettings(type, toolFileName, string.Empty, isLocalUse, IsUsingSplitContainer, _localExam.StyleProfileManifest);
                settings.IsHtmlResilience = IsHtmlResilence;

                // The extended context menu is enabled by a "-toolContextMenu" command-line
                // argument in any letter case.
                if (_commandLineArgs.OriginalArgs.Contains("-toolContextMenu", StringComparer.InvariantCultureIgnoreCase))
                {
                    settings.ToolContextMenuType = ToolContextMenuType.Extended;
                }

                // CSV tools always get a new controller. Other types reuse an existing controller,
                // refresh its data, and say whether the media type changed since the last tool
                // opened.
                if (settings.MediaType != ExternalToolMediaType.Csv && _externalToolManager.ControllerIsExistAndShouldBeReused(settings))
                {
                    var controller = _externalToolManager.GetActiveControllerForReuse(settings);
                    controller.Settings.WhitelistUrls = settings.WhitelistUrls;

                    var lastOpenedToolMediaType = _externalToolManager._lastOpenedToolMediaType;
                    var currentMediaType = settings.MediaType;
                    var mediaTypeChanged = lastOpenedToolMediaType != currentMediaType;

                    var webBrowserTool = controller as IWebBrowserExternalTool;
                    if (webBrowserTool != null)
                    {
                        webBrowserTool.RefreshData(settings, mediaTypeChanged);
                    }

                    _externalToolManager._lastOpenedToolMediaType = settings.MediaType;

                    BringPopupToFront();
                    // The popup title becomes the label of the content entry whose file name
                    // matches the model's content file name.
                    SetPopupTitle(settings.Model.Content.FirstOrDefault(f => f.FileName == settings.Model.ContentFileName).Label);
                }
                else
                {
                    ExternalTools.WebBrowserBasedExternalToolUserControl webBrowserBasedExternalToolControlUserControl = null;
                    WebBrowserExternalToolNavigationUserControl externalToolNavigation = null;
                    CloseChromiumBrowserUserControl closeExternalToolUserControl = null;

                    switch (type)
                    {
                        case ToolType.DiagramCreator:
                        case ToolType.MultipleImageViewer:
                            webBrowserBasedExternalToolControlUserControl = CreateWebBrowserBasedExternalTool(settings);

                            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () =>
                            {
                                // The popup that is already open is closed with the
                                // source-material switch flag set before the new popup takes its
                                // place.
                                if (_popup != null)
                                {
                                    _popup.SwitchFromSrcMaterial = true;
                                    _popup.Close();
                                }

                                _popup = new SecureClientToolPopup(webBrowserBasedExternalToolControlUserControl, _commandLineArgs.ByodEnabled);
                                _popup.SecureClientForm = this;
                                webBrowserBasedExternalToolControlUserControl.Controller.OnOpen();
                                _popup.Show(_popUpOwner);
                            });

                            _popupOpen = true;
                            break;

                        case ToolType.ExternalToolsViewer:
                            // An auto-launched viewer whose content is not set to auto-launch
                            // opens nothing and returns false.
                            if (!settings.Model.AutoLaunchContent && settings.Model.AutoLaunched)
                            {
                                return _popupOpen;
                            }

                            settings.IsBrowserNavigationShown = settings.Model.SourceMaterialBrowserNavigationShown;
                            settings.IsSourceMaterialCloseEnabled = settings.Model.IsSourceMaterialCloseEnabled;

                            // With a keycode and a Flash host, the style profile overrides whether
                            // browser navigation is shown.
                            if (!string.IsNullOrEmpty(_localExam.Keycode) && !_isHtmlCall)
                            {
                                settings.IsBrowserNavigationShown = _localExam.GetIsSourceMaterialBrowserNavigationShownFromStyleProfile(_localExam.Keycode, _localExam.SecureAssessStyeProfileId);
                            }

                            webBrowserBasedExternalToolControlUserControl = CreateWebBrowserBasedExternalTool(settings);

                            // PDFs never get the navigation control, even when navigation is
                            // enabled.
                            if (settings.IsBrowserNavigationShown && settings.MediaType != ExternalToolMediaType.Pdf)
                            {
                                externalToolNavigation = CreateExternalToolHistoryUserControl(webBrowserBasedExternalToolControlUserControl.Controller, _localExam);
                            }

                            if (settings.IsSourceMaterialCloseEnabled)
                            {
                                closeExternalToolUserControl = CreateExternalToolCloseMechanismUserControl(webBrowserBasedExternalToolControlUserControl.Controller, _localExam, _externalToolManager);
                            }

                            _externalToolManager._lastOpenedToolMediaType = settings.MediaType;

                            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () =>
                            {
                                // Docked viewers are added to the split panels and then return
                                // from this lambda only; the launch still counts as open.
                                if (settings.ViewType == ExternalToolViewType.Docked)
                                {
                                    OnStyleProfileReceived(_localExam.StyleProfileManifest);
                                    AddSecondaryControl(webBrowserBasedExternalToolControlUserControl);

                                    if (settings.IsBrowserNavigationShown && settings.MediaType != ExternalToolMediaType.Pdf)
                                    {
                                        AddSecondaryControl(externalToolNavigation);
                                    }

                                    if (settings.IsSourceMaterialCloseEnabled)
                                    {
                                        AddSecondaryControl(closeExternalToolUserControl);
                                    }

                                    return;
                                }

                                if (_popup != null)
                                {
                                    _popup.SwitchFromSrcMaterial = true;
                                    _popup.Close();
                                    // The new controllers are registered again after the previous
                                    // popup is closed, so the manager holds them for reuse and
                                    // closing.
                                    _externalToolManager.AddOrReplaceController(webBrowserBasedExternalToolControlUserControl.Controller);

                                    if (settings.IsBrowserNavigationShown && settings.MediaType != ExternalToolMediaType.Pdf)
                                    {
                                        _externalToolManager.AddOrReplaceController(externalToolNavigation.Controller);
                                    }
                                }

                                _popup = new SecureClientToolPopup(webBrowserBasedExternalToolControlUserControl, true, _popUpOwner, _commandLineArgs.ByodEnabled, externalToolNavigation);
                                _popup.Shown += Popup_Shown;
                                _popup.FormClosed += Popup_FormClosed;
                                _popup.SecureClientForm = this;
                                _popup.Show();
                            });

                            _popupOpen = true;
                            break;

                        case ToolType.DocumentEditor:
                            var applicationTool = CreateApplicationBasedExternalTool(settings);

                            // If the same file is already open in the document editor, it is
                            // brought to front and nothing new opens; the result stays false.
                            if (_externalToolManager.Controllers.Any(c =>
                                c.Settings.ToolType == ToolType.DocumentEditor &&
                                ToolSettingsExtensions.GetFileName(c.Settings) == ToolSettingsExtensions.GetFileName(settings)))
                            {
                                BringApplicationToolToFront(applicationTool);
                                break;
                            }

                            // Any other document editor is closed first, so at most one is open.
                            // The result is true even if opening fails, and the log line below is
                            // skipped.
                            _externalToolManager.RemoveControllerAndCloseToolByToolType(ToolType.DocumentEditor);

                            if (TryOpenApplicationTool(applicationTool))
                            {
                                _externalToolManager.AddOrReplaceController(applicationTool);
                            }

                            _popupOpen = true;
                            return _popupOpen;
                    }
                }

                // The opened-tool event is logged only when not running in a browser.
                if (!_commandLineArgs.LoadInBrowser)
                {
                    _localExam.SetUpUserInteractionLogEvent(string.Format("ExternalToolOpened: ToolType {0}, Mediatype {1} Content {2}", type, settings.MediaType, settings.AllContentFileNames), EExamLogEventTypeArgs.CandidateUIEvent);
                }
            }
            catch (Exception ex)
            {
                _logger.LogCriticalError(string.Format("SecureClientForm.OnLaunchExternalTool : exception message {0}", ex.ToString()), "SecureClientForm", "OnLaunchExternalTool");
            }

            return _popupOpen;
        }

        private void BringApplicationToolToFront(IApplicationTool applicationBasedExternalToolControl)
        {
            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () =>
                _externalToolManager.BringToFront(applicationBasedExternalToolControl.Settings));
        }

        private bool TryOpenApplicationTool(IApplicationTool applicationBasedExternalToolControl)
        {
            bool opened = false;

            if (_popUpOwner.InvokeRequired)
            {
                // Runs on the owner's UI thread and waits for the result, updating the thread
                // language before the tool opens.
                opened = (bool)_popUpOwner.Invoke(new Func<bool>(() =>
                {
                    _localExam.UpdateThreadLanguage();
                    return applicationBasedExternalToolControl.TryOpen();
                }));
                return opened;
            }

            _localExam.UpdateThreadLanguage();
            opened = applicationBasedExternalToolControl.TryOpen();
            return opened;
        }

        private void OnToolPdfFileSelectionChanged(int order)
        {
            ExternalToolPdfSelectionEvent?.Invoke(order);
        }

        private IApplicationTool CreateApplicationBasedExternalTool(ToolSettings settings)
        {
            var controller = _externalToolFactory.CreateApplicationBasedExternalTool(settings);
            // Closing the application tool goes through the same callback as the popups.
            controller.Close += OnToolPopupClosed;
            return controller;
        }

        private ExternalTools.WebBrowserBasedExternalToolUserControl CreateWebBrowserBasedExternalTool(ToolSettings settings)
        {
            // Without split screen, all web-browser tools are closed first, so only the new one
            // remains.
            var shouldKeepSettings = _secureClientUISettings.SplitScreenEnabled;
            if (shouldKeepSettings == false)
            {
                _externalToolManager.RemoveWebBrowserBasedControllersAndCloseTools();
            }

            IWebBrowserExternalTool controller;
            // A reusable controller is unhooked and removed, so a fresh controller is always
            // created and its old handlers do not fire twice.
            if (_externalToolManager.ControllerIsExistAndShouldBeReused(settings))
            {
                controller = (IWebBrowserExternalTool)_externalToolManager.GetActiveControllerForReuse(settings);
                controller.ExternalToolEvent -= OnToolPopupClosed;
                if (_toolPopUpCloseEVent != null)
                {
                    controller.ExternalToolEvent -= _toolPopUpCloseEVent;
                }
                controller.ToolPdfFileSelectionChangedEvent -= OnToolPdfFileSelectionChanged;

                _externalToolManager.RemoveController(controller);
            }

            controller = _externalToolFactory.CreateWebBrowserBasedExternalTool(
                                        _localExam,
                                        WebBrowserControlFactory.Instance,
                                        settings,
                                        _commsLayerHandler,
                                        _helperMethods,
                                        _documentsService);

            controller.ExternalToolEvent += OnToolPopupClosed;
            if (_toolPopUpCloseEVent != null)
            {
                controller.ExternalToolEvent += _toolPopUpCloseEVent;
            }
            controller.ToolPdfFileSelectionChangedEvent += OnToolPdfFileSelectionChanged;

            if (settings.MediaType == ExternalToolMediaType.Csv)
            {
                // Single throws unless exactly one content entry matches the file name; that error
                // reaches OnLaunchExternalTool's catch.
                controller.Settings.Title = settings.Model.Content.Single(f => f.FileName == settings.ContentFileName).Label;
            }

            // Web sites take their title from the initial address's tool name when one is given.
            if (settings.MediaType == ExternalToolMediaType.WebSite && !string.IsNullOrEmpty(settings.InitialAddress.ToolName))
            {
                controller.Settings.Title = settings.InitialAddress.ToolName;
            }

            _externalToolManager.AddOrReplaceController(controller);

            return new ExternalTools.WebBrowserBasedExternalToolUserControl(controller);
        }

        private WebBrowserExternalToolNavigationUserControl CreateExternalToolHistoryUserControl(IWebBrowserExternalTool controller, ILocalExam localExam)
        {
            var toolControlUserControl =
                new WebBrowserExternalToolNavigationUserControl(controller, localExam);

            return toolControlUserControl;
        }

        private CloseChromiumBrowserUserControl CreateExternalToolCloseMechanismUserControl(IWebBrowserExternalTool controller, ILocalExam localExam, ExternalToolManager externalToolManager)
        {
            var toolControlUserControl =
                new CloseChromiumBrowserUserControl(controller, localExam, externalToolManager, _commandLineArgs);

            return toolControlUserControl;
        }

        private void OnStyleProfileReceived(StyleProfileManifest styleProfileManifest)
        {
            // Without a style profile the dock position from the UI settings is kept. Left
            // alignment docks left, while centre and right both dock right.
            var deliveryEngineDockPosition = _secureClientUISettings.DeliveryEngineDockPosition;

            if (styleProfileManifest != null && styleProfileManifest.StyleProfileAttributes != null)
            {
                switch (styleProfileManifest.StyleProfileAttributes.DeliveryHorizontalAlignment)
                {
                    case EDeliveryHorizontalAlignment.Left:
                        deliveryEngineDockPosition = EDockPosition.Left;
                        break;
                    case EDeliveryHorizontalAlignment.Center:
                    case EDeliveryHorizontalAlignment.Right:
                        deliveryEngineDockPosition = EDockPosition.Right;
                        break;
                }
            }

            SwitchPanels(deliveryEngineDockPosition);
        }

        /// <summary>
        /// The flags are checked in order: closing the document editor, toggling attachments,
        /// closing source material, and otherwise closing every tool.
        /// </summary>
        private void OnCloseTool(string toolType, bool hasResult, bool closeDocumentEditor, bool attachmentVisibilityToggled, bool closeDockedTools)
        {
            if (closeDocumentEditor)
            {
                if (_secureClientUISettings.SplitScreenEnabled && closeDockedTools)
                {
                    CloseExternalToolsOnUiThread();
                }

                ClosePopup();

                // Removing the editor runs on this form's thread, and the caller waits for it when
                // the call is marshalled.
                Action closeDocumentEditorAction = () => _externalToolManager.RemoveControllerAndCloseToolByToolType(ToolType.DocumentEditor);
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(closeDocumentEditorAction.Invoke));
                    return;
                }

                closeDocumentEditorAction.Invoke();
                return;
            }

            if (attachmentVisibilityToggled)
            {
                if (_secureClientUISettings.SplitScreenEnabled)
                {
                    ClosePopup();
                }

                return;
            }

            if (toolType == "sourceMaterial")
            {
                // Source material with a result stays open; without one it closes all tools in
                // split-screen mode, or only the popup otherwise.
                if (!hasResult)
                {
                    if (_secureClientUISettings.SplitScreenEnabled)
                    {
                        CloseExternalToolsOnUiThread();
                        return;
                    }

                    ClosePopup();
                }

                return;
            }

            _popupOpen = false;

            // Removes the first controller until none are left. This relies on RemoveController
            // taking it out of Controllers.
            while (_externalToolManager.Controllers.Any())
            {
                var controller = _externalToolManager.Controllers.First();
                controller.CloseSilently();
                _externalToolManager.RemoveController(controller);
            }

            _localExam.SetUpUserInteractionLogEvent("All external tools closed", EExamLogEventTypeArgs.CandidateUIEvent);
        }

        private void ClosePopup()
        {
            if (_popup != null)
            {
                ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () => _popup.Close());
            }
        }

        private void OnToolPopupClosed(string name, string data, ECallBackHandlerType type)
        {
            try
            {
                switch (type)
                {
                    // Auto-save sends both name and data back to the delivery layer and leaves the
                    // tool open.
                    case ECallBackHandlerType.ToolPopupAutoSave:
                        ActionTraffic("toolPopupAutoSave", name, data);
                        break;

                    case ECallBackHandlerType.ToolPopupClosed:
                        _popupOpen = false;

                        if (name == nameof(ToolType.DocumentEditor))
                        {
                            _externalToolManager.RemoveControllerAndCloseToolByToolType(ToolType.DocumentEditor);
                        }

                        // For the viewer, the closing event is logged from the first controller's
                        // settings before all browser tools are removed.
                        if (name == nameof(ToolType.ExternalToolsViewer))
                        {
                            if (!_commandLineArgs.LoadInBrowser && _externalToolManager.Controllers.Any())
                            {
                                var toolType = (ToolType)Enum.Parse(typeof(ToolType), name);
                                var firstController = _externalToolManager.Controllers.FirstOrDefault();
                                _localExam.SetUpUserInteractionLogEvent(string.Format("ExternalToolClosed: ToolType {0}, Mediatype {1} Content {2}", toolType, firstController.Settings.MediaType, firstController.Settings.ContentFileName), EExamLogEventTypeArgs.CandidateUIEvent);
                            }

                            _externalToolManager.RemoveWebBrowserBasedControllersAndCloseTools();
                        }

                        // A close with data reports toolPopupClosed with the data; without data it
                        // reports toolClosed with only the name.
                        if (data != null)
                        {
                            ActionTraffic("toolPopupClosed", name, data);
                        }
                        else
                        {
                            ActionTraffic("toolClosed", name);
                        }
                        break;

                    case ECallBackHandlerType.ToolPdfFileSelectionChanged:
                        if (!_commandLineArgs.LoadInBrowser && _externalToolManager.Controllers.Any())
                        {
                            var firstController = _externalToolManager.Controllers.FirstOrDefault();
                            // The data is the selected PDF's index in the content list, so "2"
                            // names the third entry's file; a bad index is caught and logged
                            // below.
                            _localExam.SetUpUserInteractionLogEvent(string.Format("ExternalToolPdfSelectionChanged: Mediatype {0} Content {1}", firstController.Settings.MediaType, firstController.Settings.Model.Content[Convert.ToInt32(data)].FileName), EExamLogEventTypeArgs.CandidateUIEvent);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(string.Format("SecureClientForm.OnToolPopupClosed : exception message {0}", ex.ToString()), "SecureClientForm", "OnToolPopupClosed");
            }
        }

        private void Attachment_Open(object sender, EventArgs e)
        {
            BringPopupToFront();
        }

        private void BringPopupToFront()
        {
            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () =>
            {
                if (_popup != null)
                {
                    // Making the popup topmost keeps it above the exam when an attachment opens.
                    _popup.TopMost = true;
                }
            });
        }

        private void SetPopupTitle(string title)
        {
            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () =>
            {
                if (_popup != null && !string.IsNullOrEmpty(title))
                {
                    _popup.Text = title;
                }
            });
        }

        private void ToolPopup_LogCandidateEvent(ExternalToolMetaData metaData, string message, EExamLogEventTypeArgs eventType)
        {
            // Builds a small candidate-event document with the tool name and message, logged
            // against the tool's item id.
            XDocument xdoc = new XDocument(
                new XElement("CandidateEventArgs",
                    new XElement("Name", metaData.Name),
                    new XElement("Message", message)));

            _commsLayerHandler.SetCandidateUIEventInLogs(metaData.ItemId, xdoc.ToString(), eventType);
        }

        private void CloseToolPopup(string popupId)
        {
            for (var i = 0; i < _externalToolPopupForms.Count; i++)
            {
                // Closes the popup without its Flash callback, so no popupClosed message is sent
                // for a requested close.
                if (_externalToolPopupForms[i].MetaData.Id != popupId) continue;

                var popupForm = _externalToolPopupForms[i];
                popupForm.CloseWithoutFlashCallback();
                ToolPopup_LogCandidateEvent(popupForm.MetaData, "ClosedByRequest", EExamLogEventTypeArgs.CandidateUIEvent);
                _externalToolPopupForms.RemoveAt(i);
                return;
            }
        }

        private void CloseAllToolPopups()
        {
            for (var i = 0; i < _externalToolPopupForms.Count; i++)
            {
                var popupForm = _externalToolPopupForms[i];
                popupForm.CloseWithoutFlashCallback();
                ToolPopup_LogCandidateEvent(popupForm.MetaData, "ClosedOnCleanup", EExamLogEventTypeArgs.CandidateUIEvent);
                _externalToolPopupForms.RemoveAt(i);
                // Stepping back after RemoveAt keeps the index on the item that moved into the
                // freed slot, so every popup is closed.
                i--;
            }
        }

        private void OpenToolPopup(string toolId, string toolXml)
        {
            try
            {
                // A popup with the same id that is already open makes this call do nothing.
                if (_externalToolPopupForms.FindAll(f => f.MetaData.Id == toolId).Count == 0)
                {
                    // Expects a "tool" root with name, size/width and size/height, modal,
                    // resizable and item/id elements; a missing element or a bad number throws and
                    // is logged below.
                    var toolElement = XDocument.Parse(toolXml).Element("tool");
                    var sizeElement = toolElement.Element("size");
                    var toolName = toolElement.Element("name").Value;
                    var width = int.Parse(sizeElement.Element("width").Value);
                    var height = int.Parse(sizeElement.Element("height").Value);
                    var isModal = bool.Parse(toolElement.Element("modal").Value);
                    var isResizable = bool.Parse(toolElement.Element("resizable").Value);
                    var itemId = toolElement.Element("item").Element("id").Value;

                    // The item id is cut at the first underscore, so "123_4" becomes "123".
                    var separatorIndex = itemId.IndexOf('_');
                    if (separatorIndex > -1)
                    {
                        itemId = itemId.Substring(0, separatorIndex);
                    }

                    var metaData = new ExternalToolMetaData { Id = toolId, Name = toolName, ItemId = itemId };
                    // Tools are loaded from ExternalTools/Tools/<name>/index.html under the
                    // application folder; a missing file throws and is logged.
                    var toolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExternalTools", "Tools", toolName, "index.html");

                    if (File.Exists(toolPath))
                    {
                        var popupForm = new SecureClientExternalToolPopupForm(this, metaData, new ToolAddress(toolPath, toolName), toolXml, _commandLineArgs.ByodEnabled);
                        // The popup is added to the list before it is shown, so close requests
                        // during a modal session can find it.
                        _externalToolPopupForms.Add(popupForm);
                        popupForm.ClientSize = new Size(width, height);
                        popupForm.MinimizeBox = false;
                        popupForm.ShowIcon = false;
                        popupForm.StartPosition = FormStartPosition.CenterScreen;

                        if (isResizable)
                        {
                            popupForm.MaximizeBox = true;
                            popupForm.FormBorderStyle = FormBorderStyle.Sizable;
                        }
                        else
                        {
                            popupForm.MaximizeBox = false;
                            popupForm.FormBorderStyle = FormBorderStyle.FixedSingle;
                        }

                        // A modal popup blocks here until closed, so its "Opened" event is logged
                        // after it closes.
                        if (isModal)
                        {
                            popupForm.ShowDialog(this);
                        }
                        else
                        {
                            popupForm.Show(this);
                        }

                        ToolPopup_LogCandidateEvent(metaData, "Opened", EExamLogEventTypeArgs.CandidateUIEvent);
                    }
                    else
                    {
                        throw new Exception(string.Format("External tool {0} could not be found", toolName));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "SecureClientForm", "OpenToolPopup");
            }
        }

        private void CloseExternalToolsOnUiThread()
        {
            // The closing event is logged only when tools are open and not running in a browser;
            // the close itself always runs on the owner's thread.
            if (!_commandLineArgs.LoadInBrowser && _externalToolManager.Controllers.Any())
            {
                _localExam.SetUpUserInteractionLogEvent("External tools closed", EExamLogEventTypeArgs.CandidateUIEvent);
            }

            ControlExtensions.InvokeOnUiThreadIfRequired(_popUpOwner, () => CloseExternalTools(_externalToolManager));
        }

        private void Popup_Shown(object sender, EventArgs e)
        {
            // While the popup is shown, attachment openings bring it to front; the handler is
            // detached when it closes.
            _popUpOwner.AttachOpenAttachmentEventHandler(Attachment_Open);
        }

        private void Popup_FormClosed(object sender, FormClosedEventArgs e)
        {
            _popUpOwner.DetachOpenAttachmentEventHandler(Attachment_Open);
        }
        #endregion

        private void OnLocalExamSetupCompleted(object sender, EventArgs e)
        {
            // Only BYOD sessions start process monitoring and screen-capture logging after exam
            // setup.
            if (!_commandLineArgs.ByodEnabled)
            {
                return;
            }

            _logger.LogEvent("Starting process monitor", "SecureClientForm", "OnLocalExamSetupCompleted");
            _desktopProcessManager.StartProcessMonitor();

            if (EnableScreenCapturingHelper.CanCaptureScreen())
            {
                _logger.LogEvent("Enabling Screen capturing", "SecureClientForm", "OnLocalExamSetupCompleted");
                _localExam.SetupServerMessageLogsEvent(ConstantsFactory.GetConstants().ENABLE_SCREEN_CAPTURING_LOG_MESSAGE, EExamLogEventTypeArgs.Info);
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// Builds a borderless, topmost, maximised 1024x768 window hidden from the taskbar, with a
        /// full-size splash panel and a tray icon for balloon notifications, and hooks the Load and
        /// Shown handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SecureClientForm));
            splashImage = new Panel();
            splashImage.SuspendLayout();
            m_notifyIcon = new NotifyIcon(components);
            SuspendLayout();
            //
            // splashImage
            //
            splashImage.AutoScroll = true;
            splashImage.BackColor = Color.Transparent;
            splashImage.BackgroundImage = Properties.Resources.secureclientsplashimage;
            splashImage.BackgroundImageLayout = ImageLayout.Center;
            splashImage.Dock = DockStyle.Fill;
            splashImage.Location = new Point(0, 0);
            splashImage.Margin = new Padding(0);
            splashImage.Name = "splashImage";
            splashImage.Size = new Size(1024, 768);
            splashImage.TabIndex = 1;
            //
            // m_notifyIcon
            //
            m_notifyIcon.Icon = (Icon)resources.GetObject("m_notifyIcon.Icon");
            m_notifyIcon.Text = "Secure Client";
            m_notifyIcon.BalloonTipClicked += NotifyIcon_BalloonTipClicked;
            m_notifyIcon.BalloonTipClosed += NotifyIcon_BalloonTipClosed;
            //
            // SecureClientForm
            //
            AccessibleName = "SecureClient";
            AccessibleRole = AccessibleRole.Default;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(255, 255, 255);
            ClientSize = new Size(1024, 768);
            ControlBox = false;
            Controls.Add(splashImage);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SecureClientForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            Text = "SecureClient";
            TopMost = true;
            WindowState = FormWindowState.Maximized;
            Load += OnLoadSecureClient;
            Shown += SecureClientForm_Shown;
            splashImage.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
