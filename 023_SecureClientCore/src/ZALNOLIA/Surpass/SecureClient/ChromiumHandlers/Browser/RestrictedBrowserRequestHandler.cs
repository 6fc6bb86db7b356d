using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using SecureClient.Common;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The request handler of a tool browser held to its white list: a page may be opened when it is
    /// the tool's own address (or below it) or its host is on the white list (or a subdomain of one).
    /// With no white list only the tool's own address is allowed.
    /// </summary>
    public class RestrictedBrowserRequestHandler : BaseRequestHandler
    {
        private readonly string _initialAddress;
        private List<string> _whitelist;

        public RestrictedBrowserRequestHandler(string initialAddress, ICollection<string> whitelistUrls, ILogger logger,
            IResourceRequestHandlerFactory resourceRequestHandlerFactory, bool enableDevTools = false)
            : base(logger, resourceRequestHandlerFactory, enableDevTools)
        {
            _initialAddress = initialAddress;
            UpdateWhitelist(whitelistUrls);
        }

        public void UpdateWhitelist(ICollection<string> whitelistUrls)
        {
            _whitelist = whitelistUrls == null ? new List<string>() : whitelistUrls.Where(u => !string.IsNullOrWhiteSpace(u)).ToList();
        }

        public override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect))
            {
                return true;
            }

            if (IsAllowed(request.Url))
            {
                return false;
            }

            Logger.LogWarning("Restricted browser", string.Format("Navigation to {0} is not on the tool's white list.", request.Url), string.Empty, 0);
            return true;
        }

        private bool IsAllowed(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(_initialAddress) && url.StartsWith(_initialAddress, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            foreach (string entry in _whitelist)
            {
                string host = Uri.TryCreate(entry, UriKind.Absolute, out Uri entryUri) ? entryUri.Host : entry.Trim().TrimEnd('/');
                if (uri.Host.Equals(host, StringComparison.OrdinalIgnoreCase)
                    || uri.Host.EndsWith("." + host, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
