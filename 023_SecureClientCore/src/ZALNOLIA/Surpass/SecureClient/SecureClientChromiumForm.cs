using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using CefSharp;
using Easy.MessageHub;
using Newtonsoft.Json;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Attachments;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Data.Services.MultipleKeycodes;
using SecureClientCore.ExternalTools;
using SecureClientCore.Local;
using SecureClientCore.Local.Enums;
using SecureClientCore.SystemEventLogging;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.ChromeJsWrappers;
using ZALNOLIA.Surpass.SecureClient.Enums;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;
using ZALNOLIA.Surpass.SecureClient.HubMessages;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The program's main screen: the HTML delivery of an exam in the embedded browser.
    /// The browser opens the delivery page (the -u address, or the local delivery page of the client
    /// app folder) and answers the page's requests through the client's resource handlers (content,
    /// file content, candidate uploads, SOAP calls and local files: SecureClientResourceHandlerFactory).
    /// The page talks to the client through two bound objects: "ApplicationCoreWrapper" (the window:
    /// close, finish, lockdown, time alerts, tools, admin console...) and "Communications" (the exam
    /// calls of the communications layer). A SecureClientForm made for this window (isHtmlCall) does the
    /// work the two share: the split screen layout, lockdown, tools, the admin console and the
    /// invigilator windows.
    /// </summary>
    public class SecureClientChromiumForm : SecureClientBaseLocalForm
    {
        private const string ApplicationCoreObjectName = "ApplicationCoreWrapper";
        private const string CommunicationsObjectName = "Communications";

        private readonly IAdminConsoleFormCreator _adminConsoleFormCreator;
        private readonly ISecureClientFormDependencies _dependencies;
        private readonly IDocumentsService _documentsService;
        private readonly IMessageHub _messageHub;
        private readonly ILogger _logger;
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly ICommunications _communications;
        private readonly ILocalExam _localExam;
        private readonly IPowerStatus _powerStatus;
        private readonly SecureClientUISettings _uiSettings;
        private readonly SecureClientForm _secureClientForm;
        private readonly Panel _deliveryPanel;
        private readonly Label _overlay;
        private readonly SurpassWebBrowser _browser;
        private bool _isCloseAllowedWithoutSubmit;
        private bool _closeConfirmed;

        public SecureClientChromiumForm(
            IAdminConsoleFormCreator adminConsoleFormCreator,
            ISecureClientFormDependencies formDependencies,
            IDocumentsService documentsService,
            IAttachmentController attachmentController,
            MainFormInfo mainFormInfo,
            IMessageHub messageHub,
            IMultipleKeycodeService multipleKeycodeService,
            IPowerStatus powerStatus,
            ILogger logger)
            : base(formDependencies)
        {
            _adminConsoleFormCreator = adminConsoleFormCreator;
            _dependencies = formDependencies;
            _documentsService = documentsService;
            _messageHub = messageHub;
            _logger = logger ?? SecureClientCore.Logging.Logger.GetInstance();
            _powerStatus = powerStatus;
            _commandLineArgs = formDependencies.CommandLineArgs;
            _communications = formDependencies.CommsLayerHandler;
            _localExam = formDependencies.LocalExam;

            Text = "Secure Client";
            Name = nameof(SecureClientChromiumForm);
            StartPosition = FormStartPosition.CenterScreen;
            WindowState = FormWindowState.Maximized;
            ClientSize = new Size(1024, 768);
            BackColor = Color.White;

            _deliveryPanel = new Panel { Dock = DockStyle.Fill, Name = "_deliveryPanel", Margin = new Padding(0) };
            _browser = new SurpassWebBrowser(new ToolAddress(GetDeliveryAddress(), string.Empty))
            {
                Dock = DockStyle.Fill,
                Name = "_deliveryBrowser",
                DragHandler = new DragDropHandler(),
                MenuHandler = new CustomChromiumMenuHandler(),
                KeyboardHandler = new ChromiumKeyboardHandler(),
                DownloadHandler = new ChromiumDownloadHandler(
                    formDependencies.HelperMethods.GetDownloadFolderPath(),
                    formDependencies.HelperMethods,
                    formDependencies.ItemWorkspaceManager,
                    _commandLineArgs.IsHtmlResilence,
                    formDependencies.ExamStructureStorage)
            };
            SurpassWebBrowserHelper.Initialize(_browser, _communications, formDependencies.HelperMethods, documentsService, formDependencies.HtmlPackageServerManager);
            _browser.RegisterJsObjectInRepository(ApplicationCoreObjectName, CreateApplicationCoreWrapper(attachmentController));
            _browser.RegisterJsObjectInRepository(CommunicationsObjectName, _communications);
            _deliveryPanel.Controls.Add(_browser);

            _overlay = new Label
            {
                Dock = DockStyle.Fill,
                Visible = false,
                BackColor = Color.FromArgb(237, 237, 237),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(FontFamily.GenericSansSerif, 14f),
                Text = "Loading..."
            };
            Controls.Add(_overlay);

            _secureClientForm = new SecureClientForm(true, this, _deliveryPanel, formDependencies, OnToolEvent,
                adminConsoleFormCreator, attachmentController, documentsService, mainFormInfo, messageHub,
                multipleKeycodeService, _logger)
            {
                SecureClientChromiumForm = this
            };
            _uiSettings = _localExam.SecureClientUISettings;

            _communications.HideDriverSwitchingOverlay += args => this.InvokeOnUiThreadIfRequired(HideOverLay);
            _communications.OnSwitchToFlashDriverEvent += args =>
                _messageHub.Publish(new FormFlashSwitcherMessage { EventArgs = args });
            _communications.OnSwitchToAdminDriverEvent += args => this.InvokeOnUiThreadIfRequired(LaunchAdminConsole);
            _communications.RequestSecureClientScoreReportWindow += (isTopMost, wrapperUrl, reportUrl) =>
                this.InvokeOnUiThreadIfRequired(() => _secureClientForm.OnRequestSecureClientScoreReport(isTopMost, wrapperUrl, reportUrl));
        }

        /// <summary>The switch request that opened this window (from another driver), if any.</summary>
        public SwitchToHtmlDriverEventArgs SwitchToHtmlDriverEventArgs { get; set; }

        /// <summary>The delivery page's browser.</summary>
        public SurpassWebBrowser Browser => _browser;

        /// <summary>Covers the delivery while the page is being switched to; the page hides it when ready.</summary>
        public void ShowOverLay()
        {
            _overlay.Visible = true;
            _overlay.BringToFront();
        }

        public void HideOverLay()
        {
            _overlay.Visible = false;
        }

        /// <summary>Tells the page the source materials were closed from the split screen.</summary>
        public void DeselectSourceMaterialsOnClose()
        {
            _browser.ExecuteScriptAsync("window.postMessage", new { type = "response", action = "deselectSourceMaterials" }, "*");
        }

        public override void AttachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
            _localExam.AttachmentOpen += attachmentOpenEventHandler;
        }

        public override void DetachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
            _localExam.AttachmentOpen -= attachmentOpenEventHandler;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Lays the delivery panel out in this window (in the split screen when it is enabled).
            _secureClientForm.SecureClientFormLoad();

            if (SwitchToHtmlDriverEventArgs != null)
            {
                _communications._switchToHtmlDriverEventArgs = SwitchToHtmlDriverEventArgs;
            }

            _dependencies.HtmlPackageServerManager.Initialize();
            _logger.LogEvent("Delivery page: " + _browser.Address, nameof(SecureClientChromiumForm), nameof(OnLoad));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_closeConfirmed && e.CloseReason == CloseReason.UserClosing)
            {
                if (_secureClientForm.IsLockedDown)
                {
                    e.Cancel = true;
                    return;
                }

                if (!_isCloseAllowedWithoutSubmit && !ConfirmClose())
                {
                    e.Cancel = true;
                    return;
                }
            }

            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _dependencies.HtmlPackageServerManager.Stop();
            _secureClientForm.StopLockDownOnClose();
            base.OnFormClosed(e);
        }

        private string GetDeliveryAddress()
        {
            if (!string.IsNullOrWhiteSpace(_commandLineArgs.LocalURL))
            {
                return _commandLineArgs.LocalURL;
            }

            string page = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory
                + Properties.Settings.Default.clientAppFolder
                + Properties.Settings.Default.assessmentDeliveryPathForHtml,
                "index.html");
            return new Uri(Path.GetFullPath(page)).AbsoluteUri;
        }

        private ApplicationCoreWrapper CreateApplicationCoreWrapper(IAttachmentController attachmentController)
        {
            return new ApplicationCoreWrapper(
                closeAction: preventConfirmation => this.InvokeOnUiThreadIfRequired(() => CloseFromPage(preventConfirmation)),
                finishAction: () => this.InvokeOnUiThreadIfRequired(() => CloseFromPage(true)),
                resetAction: keyCode => this.InvokeOnUiThreadIfRequired(() => ResetDelivery(keyCode)),
                launchAudioSettings: () => LogPageEvent("launchAudioSettings"),
                unlockMode: () => this.InvokeOnUiThreadIfRequired(() => _secureClientForm.SetLockingModeFromPage(LockingMode.Unlocked)),
                lockMode: () => this.InvokeOnUiThreadIfRequired(() => _secureClientForm.SetLockingModeFromPage(LockingMode.Locked)),
                launchGroupedMedia: (data, toolTitle) => HandToolCall("launchTool", nameof(ToolType.MultipleImageViewer), data),
                closeGroupedMedia: () => LogPageEvent("closeGroupedMedia"),
                launchSharedToolsPopup: (data, selectedToolName) => HandToolCall("launchTool", selectedToolName, data),
                closeSharedToolsPopup: (ignoreSecondaryPanelCollapse, isPdfViewerReloadRequired) =>
                {
                    _uiSettings.IgnoreSecondaryPanelCollapse = ignoreSecondaryPanelCollapse;
                    HandToolCall("closeTool", "sourceMaterial");
                },
                setStyleProfileSettings: data => (_localExam as CLocalExam)?.styleSettingChanged(data),
                isSplitScreenEnabled: () => _uiSettings.SplitScreenEnabled,
                queryStringForHTMLResilienceCall: GetQueryStringForHtmlResilience,
                downloadExam: (keycode, token, hash, examInstanceId, examDetails) => LogPageEvent("downloadExam " + keycode),
                isCloseAllowedWithoutSubmit: allowed => _isCloseAllowedWithoutSubmit = allowed,
                timeAlert: (message, closeMessage, isDefaultColourScheme, textColour, backgroundColour, inFront) =>
                    this.InvokeOnUiThreadIfRequired(() => ShowTimeAlert(message, closeMessage, isDefaultColourScheme, textColour, backgroundColour, inFront)),
                setExamStructure: (examStructure, token, examInstanceId, keyCode) => _dependencies.ExamStructureStorage.SetExamStructure(examStructure),
                setFocusedItem: itemId => _dependencies.ExamStructureStorage.LastFocusedItemId = itemId,
                launchAdminConsole: () => this.InvokeOnUiThreadIfRequired(LaunchAdminConsole),
                validateResumeCode: resumeCode => _communications.ValidateResumeCodeHtmlDelivery(resumeCode),
                getPowerInfoJson: GetPowerInfoJson,
                saveAndCloseCustomEditorProcesses: () => LogPageEvent("saveAndCloseCustomEditorProcesses"),
                requestConversion: itemId => LogPageEvent("requestConversion " + itemId),
                getKeycodeSettings: () => JsonConvert.SerializeObject(_commandLineArgs.CurrentKeycodeParams),
                closeDefaultMediaPlayer: () => LogPageEvent("closeDefaultMediaPlayer"),
                isEmbeddedMp4ConversionEnabled: () => _commandLineArgs.ExternalVideoPlayer != null,
                unregisterRawInput: () => _dependencies.RawInput.UnregisterKeyborardDevice(),
                closeNonSharedSourceMaterials: attachmentController.CloseNonSharedSourceMaterials,
                hideOpenedAttachmentsAfterExamPaused: () => LogPageEvent("hideOpenedAttachmentsAfterExamPaused"),
                showOpenedAttachmentsAfterExamResumed: () => LogPageEvent("showOpenedAttachmentsAfterExamResumed"),
                getClientVersion: () => Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                getAwaitingUploadExamCount: () => _localExam.GetAwaitingUploadExamCount());
        }

        /// <summary>
        /// Hands a page call to the window's tool calls (SecureClientForm.SecureClientUI_FlashCall: a "toolCall" with
        /// its method and arguments) on the UI thread.
        /// </summary>
        private void HandToolCall(params string[] arguments)
        {
            var call = new System.Xml.Linq.XElement("call", new System.Xml.Linq.XElement("arg", "toolCall"),
                Array.ConvertAll(arguments, argument => new System.Xml.Linq.XElement("arg", argument)));
            this.InvokeOnUiThreadIfRequired(() => _secureClientForm.SecureClientUI_FlashCall(this, call.ToString()));
        }

        private string GetQueryStringForHtmlResilience()
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["keycode"] = _commandLineArgs.KeyCode;
            query["lang"] = _commandLineArgs.Language;
            query["byod"] = _commandLineArgs.ByodEnabled.ToString();
            query["localUrl"] = _commandLineArgs.LocalURL;
            return query.ToString();
        }

        private string GetPowerInfoJson()
        {
            IPowerStatus status = _powerStatus;
            return JsonConvert.SerializeObject(new
            {
                powerLineStatus = status.PowerLineStatus.ToString(),
                batteryChargeStatus = status.BatteryChargeStatus.ToString(),
                batteryLifePercent = status.BatteryLifePercent
            });
        }

        private void LaunchAdminConsole()
        {
            _adminConsoleFormCreator.LaunchAdminConsole(_secureClientForm);
        }

        private void ResetDelivery(string keyCode)
        {
            if (!string.IsNullOrEmpty(keyCode))
            {
                _commandLineArgs.KeyCode = keyCode;
            }

            _browser.Load(GetDeliveryAddress());
        }

        private void CloseFromPage(bool preventConfirmation)
        {
            if (!preventConfirmation && !ConfirmClose())
            {
                return;
            }

            _closeConfirmed = true;
            Close();
        }

        private bool ConfirmClose()
        {
            using (var confirmForm = new SecureClientCloseConfirmForm(_commandLineArgs.ByodEnabled))
            {
                return confirmForm.ShowDialog(this) == DialogResult.Yes;
            }
        }

        private void ShowTimeAlert(string message, string closeMessage, bool isDefaultColourScheme, string textColour, string backgroundColour, bool inFront)
        {
            var alert = new SecureClientTimeAlertForm(message, closeMessage, isDefaultColourScheme, textColour, backgroundColour, inFront);
            var blockScreen = new SecureClientBlockScreenForm(alert) { Bounds = Bounds };
            alert.FormClosed += (sender, e) => blockScreen.Close();
            blockScreen.Show(this);
            alert.Show(blockScreen);
        }

        private void OnToolEvent(string id, string data, ECallBackHandlerType eventType)
        {
            _browser.ExecuteScriptAsync("window.postMessage",
                new { type = "response", action = "toolEvent", @params = new { id, data, eventType = eventType.ToString() } }, "*");
        }

        private void LogPageEvent(string message)
        {
            _logger.LogEvent(message, nameof(SecureClientChromiumForm), nameof(ApplicationCoreWrapper));
            if (!string.IsNullOrEmpty(_localExam.Keycode))
            {
                _localExam.SetUpUserInteractionLogEvent(message, EExamLogEventTypeArgs.CandidateUIEvent);
            }
        }
    }
}
