/*
 * Shows a report in an embedded browser that fills the form, sized to the primary screen's working
 * area. The constructor reads the "autoprint" and "showDialog" flags from the wrapper URL's query
 * and, in autoprint mode, hooks the document-completed event so the page is printed once loaded.
 * When the form loads, RefreshBrowser pings the assessment web service and then navigates. On
 * failure it either shows an error dialog and a local error page or navigates anyway. Closing the
 * form raises Quit.
 */
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using System;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Localization = SecureClient.Common.Localization.Localization;
using ZALNOLIA.Surpass.SecureClient.Utility;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient
{
    public partial class StyleProfileReportWebBrowserForm : SecureClientDisableRecordingForm
    {
        public delegate void QuitReport();
        private readonly string _wrapperUrl;
        private readonly string _reportUrl;
        private readonly string _errorPath;
        /// <summary>
        /// Both flags stay false unless the matching query value is exactly "true"; the comparison
        /// is case-sensitive, so "True" leaves them off.
        /// </summary>
        private readonly bool _autoPrint;
        private readonly bool _showDialog;
        private readonly IHtmlTemplateGenerator _htmlTemplateGenerator;

        public event QuitReport Quit;

        public StyleProfileReportWebBrowserForm(string wrapperUrl, string reportUrl, IHtmlTemplateGenerator htmlTemplateGenerator, bool byodEnabled)
        {
            // Local error page that ShowErrorHtmlPage passes through the template generator when
            // the web service can't be reached.
            _errorPath = AppDomain.CurrentDomain.BaseDirectory + @"\Presentation\HTML\error.html";
            InitializeComponent();

            _wrapperUrl = wrapperUrl;
            _reportUrl = reportUrl;
            _htmlTemplateGenerator = htmlTemplateGenerator;
            // The URL is escaped before parsing so its query parameters can be read.
            var url = new Url(Uri.EscapeUriString(_wrapperUrl));

            if (url.Parameters.ContainsKey("autoprint"))
                if (url.Parameters["autoprint"] == "true")
                    _autoPrint = true;

            if (url.Parameters.ContainsKey("showDialog"))
            {
                if (url.Parameters["showDialog"] == "true")
                {
                    _showDialog = true;
                }
            }

            var workingArea = Screen.PrimaryScreen.WorkingArea;
            Width = workingArea.Width;
            Height = workingArea.Height;

            if (_autoPrint)
            {
                // Hooked only in autoprint mode, so PrintHandler never runs otherwise.
                webBrowser.DocumentCompleted += BrowserForm_AutoPrint;
            }
        }

        public void RefreshBrowser()
        {
            var webServiceUrl = _autoPrint ? _wrapperUrl : _reportUrl.Split('?')[0];
            Uri webServiceUri = null;
            try
            {
                // A malformed URL or a failed ping both land in the catch below, and in that case
                // the browser has not navigated yet.
                webServiceUri = new Uri(webServiceUrl);

                Text = string.Empty;
                CAssessmentServiceWeb.GetInstance().Ping();
                webBrowser.Url = webServiceUri;
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogException(exception, "StyleProfileReportWebBrowserForm.cs", "RefreshBrowser");
                // Errors whose message contains "rubato", in any case, skip the dialog and still
                // try to navigate.
                if (!exception.Message.ToLower().Contains("rubato"))
                {
                    MessageBox.Show(
                        string.Format("{0}{1}{1}{2} - {3}", exception.Message, Environment.NewLine,
                            Localization.ConnectionFailedToPath, webServiceUrl),
                        Localization.CommunicationError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ShowErrorHtmlPage();
                }
                else
                {
                    webBrowser.Url = webServiceUri;
                }
            }
        }

        private void ShowErrorHtmlPage()
        {
            webBrowser.DocumentText = _htmlTemplateGenerator.GetHtml(_errorPath);
        }

        /// <summary>
        /// This is the Load handler. Its catch also covers exceptions raised inside
        /// RefreshBrowser's own error handling, such as building the error page.
        /// </summary>
        private void BrowserForm_ReportPermission(object sender, EventArgs e)
        {
            try
            {
                RefreshBrowser();
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogException(exception, "ReportWebBrowserForm.cs", "BrowserForm_ReportPermission");
                ShowErrorHtmlPage();
            }
        }

        /// <summary>
        /// DocumentCompleted also fires for frames, so the URL check lets only the top-level
        /// document through.
        /// </summary>
        private void BrowserForm_AutoPrint(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // verify document is loaded
            if (!webBrowser.Url.Equals(e.Url))
            {
                return;
            }
            // wait until readystate has stabilized just to make sure
            if (webBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                return;
            }
            // attach an event to trigger once all page scripts have loaded and finished
            webBrowser.Document.Window.AttachEventHandler("onload", (a, b) => SynchronizationContext.Current.Post(_ => PrintHandler(sender, e), null));
        }

        /// <summary>
        /// Runs from the page's onload event, posted to the UI context. showDialog picks the print
        /// dialog over printing straight to the default printer.
        /// </summary>
        private void PrintHandler(object sender, EventArgs e)
        {
            if (_showDialog)
            {
                webBrowser.ShowPrintDialog();
            }
            else
            {
                webBrowser.Print();
            }
        }

        private void BrowserForm_Closed(object sender, EventArgs e)
        {
            // No-op when nothing has subscribed to Quit.
            if (Quit != null)
            {
                Quit();
            }
        }
    }
}
