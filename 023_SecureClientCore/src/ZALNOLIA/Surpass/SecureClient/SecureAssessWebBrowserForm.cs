/*
 * Hosts an embedded Chromium browser in a top-most form sized to the primary screen's working area
 * and pointed at an invigilation address derived from server constants. The browser is created in
 * OnLoad, not the constructor, with a nested request handler that steers navigation:
 * "downloadexam" requests go to RunExamDownloading, which pulls the "lists" query value and raises
 * m_downloadClick with the username, and "openurl" requests are cancelled. Frame-load events watch
 * for "tokendeath" to stop the browser and raise TokenDeath, and for the invigilate route to call
 * RefreshBrowser. RefreshBrowser pings the service and either reloads the address or falls back to
 * a local warning page.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.WinForms;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.Utility;
using SecureClient.Common.Localization;
using SecureClientCore;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using System.Web;
using SecureClientCore.ExternalTools;
using SecureClientCore.Web;
using System.Text;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class SecureAssessWebBrowserForm : SecureClientDisableRecordingForm
    {
        private readonly static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly IHtmlTemplateGenerator _htmlTemplateGenerator;

        private readonly string _username;
        private readonly string _token;
        private readonly string _language;

        private readonly IConstants _constants;
        
        private SurpassWebBrowser _webBrowser;

        private IContainer components;

        private readonly string _urlPath = string.Empty;
        /// <summary>
        /// Local HTML file that LoadLocalWarningPage passes through the template generator when a
        /// refresh fails with an unexpected error.
        /// </summary>
        private readonly string _errorPath = AppDomain.CurrentDomain.BaseDirectory + "/InternetMissing.html";

        public SecureAssessWebBrowserForm(string username, string token, IHtmlTemplateGenerator htmlTemplateGenerator, bool byodEnabled, IConstants constants, string language = null )
        {
            InitializeComponent();

            _htmlTemplateGenerator = htmlTemplateGenerator;
            _username = username;
            _token = token;
            _language = language;

            _constants = constants;
            // Must run after _constants is assigned, because GenerateUrlPath reads it.
            _urlPath = GenerateUrlPath();

            // The working area excludes the taskbar, so the form fills the visible desktop rather
            // than the whole screen.
            var workingRectangle = Screen.PrimaryScreen.WorkingArea;
            this.Height = workingRectangle.Height;
            this.Width = workingRectangle.Width;
        }


        #region Events
        public delegate void LogoutClick();
        public event LogoutClick LogOut;

        public delegate void DownloadClick(string username, string list);
        public event DownloadClick m_downloadClick;

        public delegate void TokenDeathDelegate();
        public event TokenDeathDelegate TokenDeath;

        public delegate void DownloadTestDialogCloseHandler();
        #endregion

        public void RunExamDownloading(string navigateToUrl)
        {
            Logger.GetInstance().LogDebugEvent("RunExamDownloading - navigateToUrl : " + navigateToUrl, "SecureAssessWebBrowserForm", "RunExamDownloading", 17);

            string tokenQueryPart = string.Empty;
            // When the URL has no "?", IndexOf gives -1 and Substring(0) passes the whole URL on
            // as the query.
            int _listPos = navigateToUrl.IndexOf("?");

            tokenQueryPart = navigateToUrl.Substring(_listPos + 1);

            string list = GetValueForQueryParameter(tokenQueryPart, "lists");
            
            m_downloadClick(_username, list);
        }


        public void ExecuteJavaScripts(string methodName, params Object[] args)
        {
            // The script runs asynchronously and its result is not awaited, so the caller gets no
            // return value or error.
            _webBrowser.EvaluateScriptAsync(methodName, args);
        }

        public ToolAddress GetInvigilateUri()
        {
            Logger.GetInstance().LogDebugEvent("GetInvigilateUri - _urlPath : " + _urlPath, "SecureAssessWebBrowserForm", "GetInvigilateUri", 18);

            return new ToolAddress(_urlPath, string.Empty);
        }

        public void RefreshBrowser()
        {
            ToolAddress _UrlPath = null;

            try
            {
                // Building the address first means the catch block can still reload it when only
                // the ping fails.
                _UrlPath = new ToolAddress(_urlPath, string.Empty);

                // Ping is basically used to check the internet is still connected and loading the
                // login page is aren't automatically logged back in. This has no impact
                // when we might be loading a test page which is different.
                CAssessmentServiceWeb.GetInstance().Ping();

                if (_UrlPath != null)
                    _webBrowser.LoadUri(_UrlPath);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "SecureAssessWebBrowserForm", "RefreshBrowser", 19);

                // A failure whose message contains "could not connect to any of the endpoints"
                // just retries the page load. Any other error shows a dialog (message, blank line,
                // failed path) and then the local warning page.
                if (!ex.Message.ToLower().Contains("could not connect to any of the endpoints"))
                {
                    MessageBox.Show(string.Format(@"{0} {1}{1}{2} {3}", ex.Message, Environment.NewLine, Localization.ConnectionFailedToPath, _urlPath), Localization.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LoadLocalWarningPage();
                }
                else
                {
                    _webBrowser.LoadUri(_UrlPath);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ToolAddress invigilateUrl = GetInvigilateUri();

            SecureAssessWebBrowserForm secureAssessWebBrowserForm = this;
            // Built here rather than in the constructor so ClientSize already reflects the
            // working-area size. The handler gets this form so it can call back into
            // RunExamDownloading.
            secureAssessWebBrowserForm._webBrowser = new SurpassWebBrowser(invigilateUrl)
            {
                RequestHandler = new SecureAssessRequestHandler(this, _username, _token, _language, _constants)
            };

            _webBrowser.Enabled = true;
            _webBrowser.Location = new Point(0, 0);
            _webBrowser.Name = "mSurpassBrowser";
            _webBrowser.TabIndex = 0;
            _webBrowser.Width = ClientSize.Width;
            _webBrowser.Height = ClientSize.Height;
            // Anchoring to all four edges keeps the browser filling the form when it is resized.
            _webBrowser.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;

            Controls.Add(_webBrowser);

            // The handler is attached after the control is added, and it fires for the start of
            // each frame load.
            _webBrowser.FrameLoadStart += OnFrameLoadStart;
        }

        private string GenerateUrlPath()
        {
            string _invigilateRelUrl = _constants.SECUREASSESS_APP_PATH;
            // The application path segment inside SERVER_ROOT is swapped for the invigilate UI
            // path. If the segment is absent, SERVER_ROOT comes back unchanged. If
            // SECUREASSESS_APP_PATH is empty, string.Replace throws.
            return _constants.SERVER_ROOT.Replace(_invigilateRelUrl, _constants.SECUREASSESS_UI_INVIGILATE);
        }

        /// <summary>
        /// Calls to this method are removed from non-DEBUG builds. It opens DevTools once the
        /// browser finishes initialising.
        /// </summary>
        [Conditional("DEBUG")]
        private void AttachDevConsole()
        {         
            _webBrowser.IsBrowserInitializedChanged += (sender, args) =>
             {
                 _webBrowser.ShowDevTools();
             };
        }

        private void LoadLocalWarningPage()
        {
            string html = _htmlTemplateGenerator.GetHtml(_errorPath);
            _webBrowser.LoadHtml(html, false);
        }

        /// <param name="query">The URL will be the query for the parameter to be extracted from.</param>
        /// <param name="key">The name of the parameter whose value is requested.</param>
        /// <returns>The value returned from this method will be the requested value for a query as string.</returns>
        private string GetValueForQueryParameter(string query, string key)
        {
            // ParseQueryString percent-decodes as UTF-8 and merges repeated keys, so
            // "lists=1&lists=2" yields "1,2". The key comparison is case-sensitive and the first
            // match wins.
            var collection = HttpUtility.ParseQueryString(query, Encoding.UTF8);
            for (int index = 0; index < collection.Count; index++)
            {
                if (collection.GetKey(index) == key)
                {
                    return collection.Get(index);
                }
            }
            return String.Empty;
        }

        private void OnFrameLoadStart(object sender, FrameLoadStartEventArgs args)
        {
            // Lowercasing makes both checks below case-insensitive.
            string url = args.Url.ToLower();

            if (url.Contains("tokendeath"))
            {
                _webBrowser.Stop();
                Logger.GetInstance().LogDebugEvent("OnFrameLoadStart - token death detected", "SecureAssessWebBrowserForm", "OnFrameLoadStart", 20);
                TokenDeath();
                // Returning here keeps a token-death URL from also triggering a refresh.
                return;
            }

            if (url.Contains(@"index.html#/invigilate"))
            {
                // Reaching the invigilate route reloads _urlPath through RefreshBrowser, including
                // its connectivity ping.
                RefreshBrowser();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 800x450 client size is replaced by the working-area size in the constructor. TopMost
        /// keeps the form above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SecureAssessWebBrowserForm));
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "SecureAssessWebBrowserForm";
            this.ShowIcon = false;
            this.Text = "SecureAssessWebBrowserForm";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #region RequestHandler

        /// <summary>
        /// Every browser request passes through this handler, which cancels selected navigations
        /// and supplies the resource handler.
        /// </summary>
        public class SecureAssessRequestHandler : RequestHandler
        {
            private readonly SecureAssessWebBrowserForm _form;
            private readonly SecureAssessResourceRequestHandler _resourceHandler;

            public SecureAssessRequestHandler(SecureAssessWebBrowserForm form, string username, string token, string lang, IConstants constants)
            {
                _form = form;
                _resourceHandler = new SecureAssessResourceRequestHandler(username, token, lang, constants);
            }

            protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
            {
                // This test uses the URL's original case, but the form receives a lowercased copy,
                // so the "lists" key lookup matches either way.
                if (request.Url.Contains("downloadexam"))
                {
                    string url = request.Url.ToLower();
                    _form.RunExamDownloading(url);
                    // Returning true cancels the navigation, so the browser stays on its current
                    // page while the download is raised as an event.
                    return true;
                }

                if (request.Url.Contains("openurl"))
                {
                    // "openurl" navigations are cancelled with no further action.
                    return true;
                }

                return false;
            }

            protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser,
                IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator,
                ref bool disableDefaultHandling)
            {
                // One shared instance, holding username, token, language and constants, serves
                // every resource request.
                return _resourceHandler;
            }
            
        }

        #endregion

    }
}
