/*
 * Shows a maximized window with an embedded Chromium browser that opens a given address, or the
 * HTML of a matching local viewer file, with back, forward and refresh buttons in a panel at the
 * bottom. The constructor loads the whitelist first, then builds the designer controls, then
 * creates the browsers, whose request handlers need that whitelist. Popup URLs from the main
 * browser are loaded into a hidden 1x1 browser. Both browsers' request handlers report redirects
 * to PopupRedirected, which loads the target into the main browser. Closing the form deletes
 * global cookies and calls DeleteTrustedFolderReference with the starting URL.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Web;
using System.Windows.Forms;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers;
using ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList;
using CefSharp;
using CefSharp.WinForms;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SurpassViewer
{
    /// <summary>
    /// Surpass Viewer implementation
    /// </summary>
    public class SurpassViewerForm : Form
    {
        private readonly IWhiteListLoader _whiteListLoader;
        private readonly IWebViewerWhitelist _webViewerWhitelist;

        private readonly IConstants _constants;
        private readonly string _url;

        #region Form Design
        private ChromiumWebBrowser _browser;
        private ChromiumWebBrowser _chromePopup;

        private Panel _mainPanel;
        private IContainer components;
        private Button backButton;
        private Button forwardbutton;
        private Button refreshButton;
        private Panel ViewerButtonsPanel;
        private TableLayoutPanel tableLayoutPanel1;
        #endregion

        /// <summary>
        /// Default CTOR
        /// </summary>
        /// <param name="constants"></param>
        public SurpassViewerForm(IWhiteListLoader whiteListLoader, IConstants constants, string url = null)
        {
            _whiteListLoader = whiteListLoader;
            _constants = constants;
            // Must run after _whiteListLoader is assigned and before InitializeBrowser, which
            // passes this whitelist to both request handlers.
            _webViewerWhitelist = LoadWhiteList();
            _url = url;
            InitializeComponent();
            // Shows the raw address until the page reports a title, which HandleOnTitleChanged
            // then uses; a null url gives "Surpass Viewer - ".
            Text = $"Surpass Viewer - {url}";
            WindowState = FormWindowState.Maximized;
            InitializeBrowser(url);
        }

        private void InitializeBrowser(string url)
        {
            var surpassViewer = new SurpassViewerHandler();

            // For a null or empty url no panel or browser is created, so the form shows only the
            // button panel.
            if (!string.IsNullOrEmpty(url))
            {
                // Keeps a second call from adding another panel and browser.
                if (_mainPanel != null) return;

                _mainPanel = new Panel
                {
                    Dock = DockStyle.Fill
                };

                Controls.Add(_mainPanel);

                var lifespanHandler = new LifespanHandler();

                // The lambda reads _chromePopup when a popup arrives, not now, so it sees the
                // browser assigned further below.
                lifespanHandler.PopupRequest += popupUrl => _chromePopup.Load(popupUrl);

                // Created with an empty address so the handlers are in place before the real load
                // below.
                _browser = new ChromiumWebBrowser(string.Empty)
                {
                    Dock = DockStyle.Fill,
                    BrowserSettings = new SurpassBrowserSettings(),
                    DragHandler = new DragDropHandler(),
                    LifeSpanHandler = lifespanHandler,
                    DownloadHandler = new DownloadHandler(),
                    RequestHandler = new ViewerRequestHandler(_webViewerWhitelist, _constants, PopupRedirected)
                };

                // For an existing local file that SurpassViewerHandler recognises, its text is
                // loaded as HTML with the file path as the page address; anything else is
                // navigated to directly.
                if (surpassViewer.IsSurpassViewerExtension(url) && File.Exists(url)) _browser.LoadHtml(File.ReadAllText(url), url);
                else _browser.Load(url);

                _browser.IsBrowserInitializedChanged += HandleOnIsBrowserInitializedChanged;
                _browser.LoadingStateChanged += HandleOnLoadingStateChanged;
                _browser.TitleChanged += HandleOnTitleChanged;

                // Sized 1x1 and sent to the back, so it is not visible; its redirects still reach
                // the main browser through PopupRedirected.
                _chromePopup = new ChromiumWebBrowser(string.Empty)
                {
                    Left = 1,
                    Top = 1,
                    Width = 1,
                    Height = 1,
                    DownloadHandler = new DownloadHandler(),
                    RequestHandler = new ViewerRequestHandler(_webViewerWhitelist, _constants, PopupRedirected)
                };

                Controls.Add(_chromePopup);
                _mainPanel.Controls.Add(_browser);
                // In WinForms the control furthest back is docked first, so sending the button
                // panel to the very back lets it take the bottom strip before the fill panel uses
                // the remaining space.
                _chromePopup.SendToBack();
                ViewerButtonsPanel.SendToBack();
            }
        }

        private void PopupRedirected(string redirectUrl)
        {
            // Redirect callbacks can come from a browser thread, so the load is marshalled to the
            // UI thread.
            this.InvokeOnUiThreadIfRequired(() => { _browser.Load(redirectUrl); });
        }

        private IWebViewerWhitelist LoadWhiteList()
        {
            return new WebViewerWhitelist(_whiteListLoader.LoadWhiteList().Root);
        }

        /// <summary>
        /// Subscribed only on _browser, so the cast always receives the main browser.
        /// </summary>
        private void HandleOnIsBrowserInitializedChanged(object sender, EventArgs e)
        {
            ChromiumWebBrowser browserSender = (ChromiumWebBrowser)sender;
            this.InvokeOnUiThreadIfRequired(() => browserSender.Focus());
        }

        /// <summary>
        /// Back and forward follow the browser's history; refresh is never disabled here.
        /// </summary>
        private void HandleOnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            SetCanGoBack(e.CanGoBack);
            SetCanGoForward(e.CanGoForward);
        }

        private void SetCanGoBack(bool canGoBack)
        {
            this.InvokeOnUiThreadIfRequired(() => backButton.Enabled = canGoBack);
        }

        private void SetCanGoForward(bool canGoForward)
        {
            this.InvokeOnUiThreadIfRequired(() => forwardbutton.Enabled = canGoForward);
        }

        private void HandleOnTitleChanged(object sender, TitleChangedEventArgs args)
        {
            // Page titles are HTML-decoded, so "A &amp; B" shows as "A & B".
            this.InvokeOnUiThreadIfRequired(() => Text = $"Surpass Viewer - {HttpUtility.HtmlDecode(args.Title)}");
        }

        private void OnBackButtonClick(object sender, EventArgs e)
        {
            _browser.Back();
        }

        private void OnForwardButtonClick(object sender, EventArgs e)
        {
            _browser.Forward();
        }

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            _browser.Reload();
        }

        private void OnDevButtonClick(object sender, EventArgs e)
        {
            _browser.ShowDevTools();
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // The global cookie manager is shared by every browser in the process, so all their
            // cookies are removed, not just this form's.
            Cef.GetGlobalCookieManager().DeleteCookies();
            var surpassViewer = new SurpassViewerHandler();
            surpassViewer.DeleteTrustedFolderReference(_url);
        }

        private void OnViewerLoad(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only the designer container is disposed here; the browsers are disposed as child
        /// controls by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SurpassViewerForm));
            backButton = new Button();
            forwardbutton = new Button();
            refreshButton = new Button();
            ViewerButtonsPanel = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            ViewerButtonsPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // backButton
            // 
            backButton.BackColor = Color.Transparent;
            backButton.Image = (Image)resources.GetObject("backButton.Image");
            backButton.Location = new Point(6, 6);
            backButton.Name = "backButton";
            backButton.Size = new Size(119, 119);
            backButton.TabIndex = 0;
            backButton.UseVisualStyleBackColor = false;
            backButton.Click += OnBackButtonClick;
            // 
            // forwardbutton
            // 
            forwardbutton.BackColor = Color.Transparent;
            forwardbutton.Image = (Image)resources.GetObject("forwardbutton.Image");
            forwardbutton.Location = new Point(44, 6);
            forwardbutton.Name = "forwardbutton";
            forwardbutton.Size = new Size(119, 119);
            forwardbutton.TabIndex = 1;
            forwardbutton.UseVisualStyleBackColor = false;
            forwardbutton.Click += OnForwardButtonClick;
            // 
            // refreshButton
            // 
            refreshButton.BackColor = Color.Transparent;
            refreshButton.Image = (Image)resources.GetObject("refreshButton.Image");
            refreshButton.Location = new Point(320, 6);
            refreshButton.Name = "refreshButton";
            refreshButton.Size = new Size(119, 119);
            refreshButton.TabIndex = 4;
            refreshButton.UseVisualStyleBackColor = false;
            refreshButton.Click += OnRefreshButtonClick;
            // 
            // ViewerMenuPanel
            // 
            ViewerButtonsPanel.BackColor = SystemColors.Control;
            ViewerButtonsPanel.BorderStyle = BorderStyle.Fixed3D;
            ViewerButtonsPanel.Controls.Add(tableLayoutPanel1);
            ViewerButtonsPanel.Dock = DockStyle.Bottom;
            ViewerButtonsPanel.Location = new Point(0, 0);
            ViewerButtonsPanel.Name = "ViewerMenuPanel";
            ViewerButtonsPanel.Size = new Size(321, 319);
            ViewerButtonsPanel.TabIndex = 6;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 6;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 16.66667F));
            tableLayoutPanel1.Controls.Add(refreshButton, 4, 0);
            tableLayoutPanel1.Controls.Add(forwardbutton, 1, 0);
            tableLayoutPanel1.Controls.Add(backButton, 0, 0);
            tableLayoutPanel1.Location = new Point(8, 9);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(214, 36);
            tableLayoutPanel1.TabIndex = 9;
            // 
            // SurpassViewerForm
            // 
            this.AccessibleName = "SurpassViewer";
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(321, 322);
            this.Controls.Add(ViewerButtonsPanel);
            this.Name = "SurpassViewer";
            this.Text = "SurpassViewer";
            FormClosed += OnFormClosed;
            Load += OnViewerLoad;
            ViewerButtonsPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
