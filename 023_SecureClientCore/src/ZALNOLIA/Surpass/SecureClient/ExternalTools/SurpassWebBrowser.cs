/*
 * A Chromium browser that remembers which tool it is showing, turns off the download prompt once
 * the browser exists, and can show either the page at an address or fetched HTML wrapped in a
 * padded body. Each load path first records the tool name from the ToolAddress and then navigates.
 * The HTML path downloads the page itself with a blocking GET and passes the text to the browser
 * with the original URL, so the content loads under that address.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;

using SecureClientCore;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.ExternalTools;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{
    public class SurpassWebBrowser : ChromiumWebBrowser
    {
        /// <summary>
        /// Read once, when the class is first used, and written as the margin of the wrapper body
        /// in LoadWithHtml.
        /// </summary>
        private static readonly int DefaultSourceMaterialPadding = (new CConstantsFactory().GetConstants().HTML_SOURCE_MATERIAL_PADDING);

        #region Constructors
        /// <summary>
        /// Calls fail to compile, so callers must use the ToolAddress constructor, which gives
        /// CurrentToolName a value.
        /// </summary>
        [Obsolete("use another contructor", true)]
        public SurpassWebBrowser(string address) : base(address)
        {
        }

        public SurpassWebBrowser(
                                 ToolAddress toolAddress
                                ) : base(toolAddress.Address)
        {

            CurrentToolName = toolAddress.ToolName!;
            // The request context used below comes from the browser host, which exists only after
            // initialization, so the setting is applied from this event and not here.
            IsBrowserInitializedChanged += SurpassWebBrowser_IsBrowserInitializedChanged;
        }

        #endregion

        #region Event Handlers

        private void SurpassWebBrowser_IsBrowserInitializedChanged(object? sender, EventArgs e)
        {
            // A sender that is not a Chromium browser, a missing host or a missing request context
            // each end the handler quietly and leave the download prompt as it was.
            if (sender is not ChromiumWebBrowser browser)
            {
                return;
            }

            var host = browser.GetBrowserHost();

            if (host is null)
            {
                return;
            }

            var requestContext = host.RequestContext;

            if (requestContext is null)
            {
                return;
            }

            // Failure comes back as false plus an error text, which is logged and otherwise
            // ignored.
            if (!requestContext.SetPreference("download.prompt_for_download", false, out string error))
            {
                Logger.GetInstance().LogError($"Error setting preference pdfjs.web_prompt: {error}", nameof(SurpassWebBrowser), nameof(SurpassWebBrowser_IsBrowserInitializedChanged), 80);
            }
        }

        #endregion

        #region Properties

        public string CurrentToolName { get; set; }

        #endregion

        #region Methods

        internal void Load(ToolAddress address)
        {
            // The name is set before navigation starts, so it already matches the new address
            // while the page loads.
            CurrentToolName = address.ToolName!;

            Load(address.Address);
        }

        /// <summary>
        /// Loads a response with html with limited width and surrounded with margin
        /// </summary>
        /// <param name="address"></param>
        internal void LoadWithHtml(ToolAddress address)
        {
            CurrentToolName = address.ToolName!;

            // Fetched on the calling thread before anything is shown, so an error here reaches the
            // caller and leaves the old page in place, although CurrentToolName has already
            // changed.
            var html = GetHtmlResponse(address.Address);

            // Example: with padding 20 and fetched text <p>Hi</p>, the browser receives
            // <html><body style="position: absolute; top: 0; right: 0; left: 0;
            // margin:20"><p>Hi</p></body></html>.
            this.LoadHtml(
                          "<html><body style=\"position: absolute; top: 0; right: 0; left: 0; margin:"
                          + DefaultSourceMaterialPadding
                          + "\">"
                          + html
                          + "</body></html>",
                          address.Address
                         );
        }

        private static string GetHtmlResponse(string url)
        {
            // WebRequest.GetResponse throws for HTTP error statuses, so only a successful response
            // is read.
            WebRequest request = WebRequest.Create(url);
            request.Method = "GET";
            using (WebResponse response = request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new(stream))
                    {
                        // The whole body is read as text, and the using blocks close the reader,
                        // stream and response even if reading throws.
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        #endregion
    }
}
