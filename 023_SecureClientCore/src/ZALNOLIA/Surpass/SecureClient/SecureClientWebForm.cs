/*
 * Hosts a borderless, maximized, top-most browser form that loads delivery pages and reacts to
 * special navigation URLs. Base and local paths join a server root or the app directory with a
 * configured delivery path. RefreshBrowserUrl either renders template HTML directly or navigates
 * to the address. Navigating matches keywords in the URL to exit, restart, reload or toggle
 * lockdown, while NavigateError shows an error box for failures outside a set of tolerated pages.
 */
using ZALNOLIA.Surpass.SecureClient.Utility;
using SecureClient.Common.Localization;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.ExternalTools;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class SecureClientWebForm : SecureClientBaseWebForm
    {
        private System.ComponentModel.IContainer components = null;
        private WebBrowser2 secureBrowser;

        /// <summary>
        /// InitializeComponent runs first so secureBrowser exists before any URL setup or
        /// navigation uses it.
        /// </summary>
        public SecureClientWebForm(ICommandLineArgs commandLineArgs, IHtmlTemplateGenerator htmlTemplateGenerator, TelreVik.ILockDownClass lockDownClass, bool byodEnabled, TelreVik.IRawInput rawInput) : base(byodEnabled, lockDownClass, rawInput)
        {
            InitializeComponent();

            this.SetUpUrls();
            this.CommandLineArgs = commandLineArgs;
            this.HtmlTemplateGenerator = htmlTemplateGenerator;
        }
        /// <summary>
        /// Both attachment overrides are empty, so this form ignores attachment-open handlers.
        /// </summary>
        public override void AttachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
        }

        public override void DetachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
        {
        }

        protected override string GetBasePath()
        {
            // Plain string concatenation inserts no separator, so any slash has to come from the
            // two values themselves.
            return SecureClientBaseWebForm.ConstantsFactory.GetConstants().SERVER_ROOT + Properties.Settings.Default.assessmentDeliveryPathForWeb;
        }

        protected override string GetLocalHTMLDeliveryPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory + Properties.Settings.Default.assessmentDeliveryPathForWeb;
        }

        protected override void RefreshBrowserUrl(ToolAddress uri)
        {
            // Template addresses get in-memory HTML through DocumentText; any other address must
            // parse as an absolute URI, or new Uri throws.
            if (this.HtmlTemplateGenerator.IsTemplate(uri.Address))
                secureBrowser.DocumentText = this.HtmlTemplateGenerator.GetHtml(uri.Address);
            else
                this.secureBrowser.Url = new Uri(uri.Address);
        }

        private void SecureClientWebForm_Load(object sender, EventArgs e)
        {
            this.FormLoadHandler();
        }

        private void secureBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Keywords are substring checks on the lowercased URL, tried in order, so the first
            // match wins: a URL containing both "closeforcefulsafe" and "reload" only exits.
            if (e.Url.ToString().ToLower().Contains("closeforcefulsafe"))
            {
                this.ExitApplicationWithoutRestarting();
            }
            else if (e.Url.ToString().ToLower().Contains("refreshbrowsersafe"))
            {
                // Restart by launching a new process from the restart start info, then exit this
                // one without a second restart.
                Process process = new Process();
                process.StartInfo = GetInitialRunRestartProceesInfo(null, false);
                process.Start();
                this.ExitApplicationWithoutRestarting();
            }
            else if (e.Url.ToString().ToLower().Contains("reload"))
            {
                this.RefreshBrowser();
            }
            else if (e.Url.ToString().ToLower().Contains("initiateandexittest"))
            {
                // Needs a '/' in the query; for example "?x/closeBrowser" yields "closeBrowser",
                // which starts lockdown, and any other segment stops it.
                string initiateParam = e.Url.Query.Split('/')[1];
                if (initiateParam == "closeBrowser")
                    this.ToggleLockdown(true);
                else
                    this.ToggleLockdown(false);
                // Only this branch cancels navigation, so the current page stays; the other
                // branches let it proceed.
                e.Cancel = true;
                return;
            }
        }

        private void secureBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            if (e.Url.ToLower().Contains("dummy.aspx")
                || e.Url.ToLower().Contains("beforeviewassessment")
                || e.Url.ToLower().Contains("logout.aspx")
                || e.Url.ToLower().Contains("login.aspx"))
            {
                // Errors on these pages are ignored unless the URL also contains
                // "/client/finished", which still reaches the error box.
                if (!e.Url.ToLower().Contains("/client/finished"))
                    return;
            }

            this.BrowserError();

            MessageBox.Show(string.Format("{0}{1}{2} '{3}'",
              e.StatusCode, Environment.NewLine, global::SecureClient.Common.Localization.Localization.ConnectionFailedToPath, GetBasePath()),
              global::SecureClient.Common.Localization.Localization.CommunicationError,
              MessageBoxButtons.OK,
              MessageBoxIcon.Error);
        }

        private void secureBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted also fires for frames; comparing with the browser's Url limits the
            // script call to the top document.
            if (e.Url.Equals(this.secureBrowser.Url))
            {
                this.secureBrowser.Document.InvokeScript("timeslip", new object[] { "" });
            }
        }

        private void ToggleLockdown(bool activateLock)
        {
            if (activateLock)
            {
                this.StartLockDown(null);
            }
            else
            {
                this.StopLockDown();
            }

            // TopMost is cleared whether lockdown was started or stopped.
            this.TopMost = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.secureBrowser = new WebBrowser2();
            this.SuspendLayout();
            // 
            // secureBrowser
            // 
            this.secureBrowser.AllowWebBrowserDrop = false;
            this.secureBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secureBrowser.IsWebBrowserContextMenuEnabled = false;
            this.secureBrowser.Location = new System.Drawing.Point(0, 0);
            this.secureBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.secureBrowser.Name = "secureBrowser";
            this.secureBrowser.ScrollBarsEnabled = false;
            this.secureBrowser.Size = new System.Drawing.Size(800, 600);
            this.secureBrowser.TabIndex = 0;
            this.secureBrowser.TabStop = false;
            this.secureBrowser.WebBrowserShortcutsEnabled = false;
            this.secureBrowser.NavigateError += new WebBrowserNavigateErrorEventHandler(this.secureBrowser_NavigateError);
            this.secureBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.secureBrowser_Navigating);
            this.secureBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.secureBrowser_DocumentCompleted);
            // 
            // SecureClientForm
            // 
            this.AccessibleName = "";
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.ControlBox = false;
            this.Controls.Add(this.secureBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecureClientForm";
            this.Load += new System.EventHandler(this.SecureClientWebForm_Load);
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Surpass Secure Client";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
