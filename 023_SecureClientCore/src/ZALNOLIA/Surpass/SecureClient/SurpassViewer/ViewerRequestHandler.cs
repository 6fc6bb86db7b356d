/*
 * Checks each navigation in the viewer browser against a whitelist. Allowed URLs load normally.
 * Any other URL is blocked and logged, and a local page stating that the address is not
 * whitelisted is shown instead. The redirect callback passed in does that replacement, so the
 * creator of this handler decides how the browser reaches the page.
 */
using System;
using ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList;
using CefSharp;
using CefSharp.Handler;
using global::SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.SurpassViewer
{
    public class ViewerRequestHandler : RequestHandler
    {
        private readonly ILogger _logger = Logger.GetInstance();
        private readonly IWebViewerWhitelist _webViewerWhitelist;
        private readonly IConstants _constants;
        private readonly Action<string> _redirectCallback;

        public ViewerRequestHandler(IWebViewerWhitelist webViewerWhitelist, IConstants constants, Action<string> redirectCallback)
        {
            _webViewerWhitelist = webViewerWhitelist;
            _redirectCallback = redirectCallback;
            _constants = constants;
        }

        protected override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (_webViewerWhitelist == null)
                throw new NullReferenceException("_webViewerWhitelist null");
            bool isUrlOnWhiteList = _webViewerWhitelist.CheckUrlOnWhitelist(request.Url);
            if (isUrlOnWhiteList)
            {
                // Returning false lets CefSharp continue the navigation.
                return false;
            }
            else
            {
                if (_logger == null)
                    throw new NullReferenceException("_logger null");
                _logger.LogError(string.Format("Request Url: {0}, does not exist in the existing whitelist.", request.Url), "Runtime White List", "Please add the necessary web address into the browser's settings tab which has been configured in the custom configuration custom editor", 46);
            }
            // The blocked navigation is cancelled by returning true, and the callback sends the
            // browser to the configured notice page instead.
            _redirectCallback(_constants.VIEWER_NON_WHITELIST_HTML_PATH);
            return true;
        }
    }
}
