/*
 * Hosts a CefSharp browser inside a WinForms control and limits where it may go according to the
 * tool settings it is built with. The constructor picks a request handler by media type, attaches
 * drag, load-error and address-change handlers, and docks the browser to fill the control.
 * Navigation calls pass through a gate that checks the handler's NavigationEnabled flag, and
 * history and home actions run only when no whitelist is configured. For QText material, a static
 * highlight manager shared by every instance supplies script text that is injected into the page
 * after each address change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using CefSharp;
using SecureClient.Common;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl {
    public class ChromiumBrowserWrapperControl : UserControl, IWebBrowserControl {
        /// <summary>
        /// Static, so one instance is shared by all controls of this type: the first QText material
        /// without a whitelist creates it, and later instances reuse or clear it.
        /// </summary>
        private static HtmlHighlightManager _htmlHighlightManager;

        private readonly SurpassWebBrowser _browser;
        private readonly ILogger _logger;
        private readonly BaseRequestHandler _requestHandler;
        private readonly ToolSettings _settings;
        private IContainer components;

        /// <summary>
        /// Parameterless constructor: it leaves the browser, settings and request handler unset, so
        /// NavigationEnabled falls back to true and Address returns an empty string.
        /// </summary>
        public ChromiumBrowserWrapperControl() {
            InitializeComponent();
        }
        public ChromiumBrowserWrapperControl(SurpassWebBrowser surpassWebBrowser, ILogger logger, ToolSettings settings) {
            if (null == surpassWebBrowser) {
                throw new ArgumentNullException(nameof(surpassWebBrowser));
            }
            _settings = settings;

            bool showResourceUrls = surpassWebBrowser.MenuHandler is DeveloperContextMenuHandler;

            // Html and QText material get a RestrictedBrowserRequestHandler seeded with the
            // initial address and whitelist; every other media type gets a ChromiumRequestHandler
            // with navigation switched on.
            _requestHandler = settings.MediaType == ExternalToolMediaType.Html || settings.MediaType == ExternalToolMediaType.QText
                ? (BaseRequestHandler)new RestrictedBrowserRequestHandler(settings.InitialAddress.Address, settings.WhitelistUrls, logger, surpassWebBrowser.ResourceRequestHandlerFactory, showResourceUrls)
                : new ChromiumRequestHandler(logger, surpassWebBrowser.ResourceRequestHandlerFactory, showResourceUrls) { NavigationEnabled = true };

            surpassWebBrowser.RequestHandler = _requestHandler;
            surpassWebBrowser.DragHandler = new DragDropHandler();
            _browser = surpassWebBrowser;
            _logger = logger;
            _browser.LoadError += OnLoadError;
            Controls.Add(surpassWebBrowser);
            surpassWebBrowser.Dock = DockStyle.Fill;
            _browser.AddressChanged += OnAddressChanged;

            HomeAddress = settings.InitialAddress.Address;

            // The highlight manager is created only once, by the first QText material that has no
            // whitelist; later QText material without a whitelist keeps that manager, even if its
            // InitialData differs. QText with a whitelist clears it, so page injection stops for
            // every instance.
            if (settings.MediaType == ExternalToolMediaType.QText) {
                // if Whitelist is supplied -> not html component
                if (_htmlHighlightManager == null && settings.WhitelistUrls == null) {

                    _htmlHighlightManager = new HtmlHighlightManager(settings.InitialData);
                }
                // make null if subsequent sourcematerial has whitelist
                else if (settings.WhitelistUrls != null) {
                    _htmlHighlightManager = null;
                }
            }
        }

        public event EventHandler AddressChanged;

        #region Properties
        [Browsable(false)]
        public string Address => _browser == null ? string.Empty : _browser.Address;
        [Browsable(false)]
        public bool BrowserLoaded => _browser.IsBrowserInitialized;
        [Browsable(true)]
        [DisplayName("Address")]
        public string InitialAddress { get; set; }
        [Browsable(true)]
        public string HomeAddress { get; set; }
        [Browsable(true)]
        public bool Show404PageOnLoadError { get; set; }
        /// <summary>
        /// Delegates to the request handler; with no handler the getter reports true and the setter
        /// does nothing.
        /// </summary>
        public bool NavigationEnabled {
            get => _requestHandler?.NavigationEnabled ?? true;
            set {
                if (_requestHandler != null) {
                    _requestHandler.NavigationEnabled = value;
                }
            }
        }
        public SurpassWebBrowser Browser => _browser;
        #endregion

        /// <summary>
        /// Marshals onto the UI thread, then skips evaluation when the browser has no frames yet;
        /// otherwise the script runs in the main frame.
        /// </summary>
        public void EvaluateScriptAsync(string code) {
            _browser.InvokeOnUiThreadIfRequired(() => {
                if (_browser.GetBrowser().GetFrameIdentifiers().Count == 0) {
                    return;
                }

                _browser.GetMainFrame().EvaluateScriptAsync(code);
            });
        }
        public void Navigate(ToolAddress address) {
            StandardBrowserNavigation(() => _browser.InvokeOnUiThreadIfRequired(() => _browser.Navigate(address)));
        }
        /// <summary>
        /// Forward, Back, Reload and Home all do nothing when the settings carry a whitelist, so
        /// restricted material cannot step outside its permitted pages through history or the home
        /// address.
        /// </summary>
        public void Forward() {
            if (_settings.WhitelistUrls == null) {
                _browser.Forward();
            }
        }
        public void Back() {
            if (_settings.WhitelistUrls == null) {
                _browser.Back();
            }
        }
        public void Reload() {
            if (_settings.WhitelistUrls == null) {
                _browser.Reload();
            }
        }
        public void Home() {
            if (_settings.WhitelistUrls == null) {
                Navigate(new ToolAddress(HomeAddress, "Control"));
            }
        }
        public void LoadHtmlSourceMaterial(ToolAddress address) {
            StandardBrowserNavigation(() => _browser.InvokeOnUiThreadIfRequired(() => _browser.LoadHtmlSourceMaterial(address)));
        }

        /// <summary>
        /// The home address is always replaced, but the whitelist is updated only when the control
        /// uses the restricted handler and the new settings supply one; a null whitelist leaves the
        /// old one in place.
        /// </summary>
        public void UpdateSourceMaterialWhitelistAndHomeAddress(ToolSettings toolSettings) {
            HomeAddress = toolSettings.InitialAddress.Address;

            if (_requestHandler is RestrictedBrowserRequestHandler browserRequestHandler && toolSettings.WhitelistUrls != null) {
                browserRequestHandler.UpdateWhitelist(toolSettings.WhitelistUrls);
            }
        }
        public void RegisterJsObject(string name, object objectToBind) {
            _browser.RegisterJsObjectInRepository(name, objectToBind);
        }
        /// <summary>
        /// Focuses the WinForms control first, then gives CEF focus through the browser host,
        /// returning quietly when either the browser or the host is not yet available.
        /// </summary>
        public void FocusBrowser() {
            Focus();

            IBrowser browser = _browser.GetBrowser();

            if (browser == null) { return; }

            IBrowserHost host = browser.GetHost();

            if (host == null) { return; }

            host.SetFocus(true);
        }

        #region Helpers
        /// <summary>
        /// Any click on the wrapper's own surface passes focus on to the embedded browser.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            FocusBrowser();
        }

        /// <summary>
        /// Gate shared by Navigate and LoadHtmlSourceMaterial: when navigation is disabled it logs
        /// a warning and the action is never run.
        /// </summary>
        private void StandardBrowserNavigation(Action a) {
            if (!NavigationEnabled) {
                _logger.LogWarning("Browser Navigation", "Unable to navigate, navigation disabled.", "", 81);
                return;
            }
            a();
        }
        /// <summary>
        /// Every load error is logged when a logger exists. The substitute page is loaded only for
        /// FileNotFound when Show404PageOnLoadError is set, so a missing favicon.ico never replaces
        /// page content.
        /// </summary>
        private void OnLoadError(object sender, LoadErrorEventArgs eventArgs) {
            if (eventArgs == null) {
                return;
            }

            if (_logger != null) {
                bool success = _logger.LogError(string.Format("(Chromium) <b>Code {0} encountered when browsing {1}</b><br/>{2}", eventArgs.ErrorCode, eventArgs.FailedUrl, eventArgs.ErrorText), nameof(ChromiumBrowserWrapperControl), nameof(OnLoadError), 334);
            }

            // 404 inbound
            if (eventArgs.ErrorCode == CefErrorCode.FileNotFound
                && Show404PageOnLoadError
                && eventArgs.FailedUrl != null
                && !eventArgs.FailedUrl.EndsWith("favicon.ico")) {
                string html = Get404PageHtml();

                // An empty result means the embedded page could not be read, so the failed frame
                // is left as it is.
                if (string.IsNullOrEmpty(html)) {
                    return;
                }

                IFrame frame = eventArgs.Frame;
                if (frame != null) {
                    frame.LoadHtml(html);
                }
            }
        }
        /// <summary>
        /// Runs on each address change. For QText with a live highlight manager it rebuilds and
        /// injects the full script bundle, then always forwards the event to this control's own
        /// AddressChanged subscribers.
        /// </summary>
        private void OnAddressChanged(object sender, AddressChangedEventArgs addressChangedEventArgs) {
            if (_settings.MediaType == ExternalToolMediaType.QText)
            {
                // Both colours stay null when the manifest or its Styles section is absent;
                // GetScript then concatenates them as empty text.
                string primaryButtonColorText = null;
                string primaryButtonColorBackground = null;
                if (_settings.StyleProfileManifest != null)
                {
                    if (_settings.StyleProfileManifest.Styles != null)
                    {
                        primaryButtonColorText = _settings.StyleProfileManifest.Styles.PrimaryButtonColourText;
                        primaryButtonColorBackground = _settings.StyleProfileManifest.Styles.PrimaryButtonColourBackground;
                    }
                }
                if (_htmlHighlightManager != null)
                {
                    // The bundle is built with jQuery first, then rangy core, class applier and
                    // highlighter, then the text-range and related-resources scripts, and lastly
                    // the generated block, so each piece follows the code it relies on.
                    StringBuilder sb = new StringBuilder();

                    sb.Append(_htmlHighlightManager.JQuery);

                    sb.Append(_htmlHighlightManager.RangyCore);
                    sb.Append(_htmlHighlightManager.RangyClassApplier);
                    sb.Append(_htmlHighlightManager.RangyHighlighter);

                    sb.Append(_htmlHighlightManager.Highlighter);

                    sb.Append(_htmlHighlightManager.Script);

                    sb.Append(_htmlHighlightManager.GetScript(_htmlHighlightManager.Css, _browser.CurrentToolName, primaryButtonColorText, primaryButtonColorBackground));

                    EvaluateScriptAsync(sb.ToString());
                }
            }

            AddressChanged?.Invoke(sender, addressChangedEventArgs);
        }
        /// <summary>
        /// Reads the 404 page from an embedded resource named relative to this type's namespace. A
        /// missing resource or a caught argument, IO or not-implemented exception all yield an
        /// empty string, and the exceptions go to the shared logger.
        /// </summary>
        private string Get404PageHtml() {
            string html = string.Empty;

            try {
                using (Stream htmlDocumentStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(ChromiumBrowserWrapperControl), "SecureClient.ExternalTools.404Page.html")) {
                    if (htmlDocumentStream != null) {
                        using (StreamReader streamReader = new StreamReader(htmlDocumentStream)) {
                            html = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (ArgumentException argumentException) {
                SecureClientCore.Logging.Logger.GetInstance().LogException(argumentException, nameof(ChromiumBrowserWrapperControl), nameof(Get404PageHtml), 336);
            }
            catch (IOException ioException) {
                SecureClientCore.Logging.Logger.GetInstance().LogException(ioException, nameof(ChromiumBrowserWrapperControl), nameof(Get404PageHtml), 145);
            }
            catch (NotImplementedException notImplementedException) {
                SecureClientCore.Logging.Logger.GetInstance().LogException(notImplementedException, nameof(ChromiumBrowserWrapperControl), nameof(Get404PageHtml), 337);
            }

            return html;
        }
        #endregion

        /// <summary>
        /// Controls.Clear detaches the hosted browser from this control before base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            Controls.Clear();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
        }

        #region html highlight        
        /// <summary>
        /// Loads highlight scripts and CSS from the Scripts and CSS folders under the application
        /// base directory, and keeps the highlight and undo snippets parsed from the XML it is
        /// given.
        /// </summary>
        private class HtmlHighlightManager {
            private readonly string _scriptsDir = AppDomain.CurrentDomain.BaseDirectory + "Scripts\\";
            private readonly string _cssDir = AppDomain.CurrentDomain.BaseDirectory + "CSS\\";

            /// <summary>
            /// File reads are not guarded here, so a missing script or CSS file makes the
            /// constructor throw to its caller. The parameter is passed straight to
            /// ParseProfileManifest as XML text; the constructor call passes settings.InitialData.
            /// </summary>
            public HtmlHighlightManager(string whitelistUrls) {
                JQuery = File.ReadAllText(_scriptsDir + "jquery.min.js");
                Script = File.ReadAllText(_scriptsDir + "rangy-highlightRelatedResources.js");
                RangyCore = File.ReadAllText(_scriptsDir + "rangy-core.js");
                RangyHighlighter = File.ReadAllText(_scriptsDir + "rangy-highlighter.js");
                RangyClassApplier = File.ReadAllText(_scriptsDir + "rangy-classapplier.js");
                Highlighter = File.ReadAllText(_scriptsDir + "rangy-textrange.js");

                // CSS lines are joined with carriage returns, so the stylesheet becomes one string
                // without its original line endings.
                Css = string.Join("\r", File.ReadAllLines(_cssDir + "highlight.css"));

                ParseProfileManifest(whitelistUrls);
            }

            #region setters
            public string JQuery { get; private set; }
            public string RangyCore { get; private set; }
            public string RangyClassApplier { get; private set; }
            public string RangyHighlighter { get; private set; }
            public string Highlighter { get; private set; }
            public string Script { get; private set; }
            public string Css { get; private set; }

            /// <summary>
            /// Filled only by ParseProfileManifest; both stay null if parsing fails.
            /// </summary>
            private string HighlightText { get; set; }
            private string UndoHighlightText { get; set; }

            #endregion

            /// <summary>
            /// Joins the pieces with newlines inside one script element; null pieces add nothing
            /// but their separators remain, and the undo text runs straight into the closing tag.
            /// </summary>
            public string GetScript(string cssHighlight, string toolName, string primaryButtonColorText, string primaryButtonColorBackground) {
                return "<script>" +
                       cssHighlight + "\n" +
                       toolName + "\n" +
                       primaryButtonColorText + "\n" +
                       primaryButtonColorBackground + "\n" +
                       HighlightText + "\n" +
                       UndoHighlightText +
                       "</script>";
            }

            /// <summary>
            /// For each HighlightRangeScript element whose first descendant has the value Highlight
            /// or UnHighlight, the value of its last descendant becomes the matching snippet. With
            /// an element whose first child is Highlight and whose last child holds alert(1),
            /// HighlightText becomes alert(1). Invalid XML, a missing entry (SingleOrDefault
            /// returns null, so reading Value throws) or duplicate entries all reach the catch.
            /// </summary>
            private void ParseProfileManifest(string a) {
                try
                {
                    XElement profileManifestXml = XElement.Parse(a);

                    HighlightText = profileManifestXml.Descendants("HighlightRangeScript").Where(p => p.Descendants().First().Value == "Highlight").Select(p => p.Descendants().Last()).SingleOrDefault().Value;
                    UndoHighlightText = profileManifestXml.Descendants("HighlightRangeScript").Where(p => p.Descendants().First().Value == "UnHighlight").Select(p => p.Descendants().Last()).SingleOrDefault().Value;
                }
                catch
                {
                    // Both values are reset together, so if Highlight was found but UnHighlight
                    // was missing, the already-set HighlightText is discarded as well.
                    HighlightText = UndoHighlightText = null;
                }
            }
        }
        #endregion
    }
}
