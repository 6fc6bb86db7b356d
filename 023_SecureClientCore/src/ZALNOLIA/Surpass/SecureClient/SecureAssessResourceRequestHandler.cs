using System;
using System.Collections.Specialized;

using CefSharp;
using CefSharp.Handler;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Handle to resource request base implementation for the secure client embedded Chrome browser <see cref="SecureClientTestLibraryExtendedForm"/> as well as the <see cref="MaterialControl"/>
    /// </summary>
    public class SecureAssessResourceRequestHandler : ResourceRequestHandler
    {
        private readonly string _username;
        private readonly string _token;
        private readonly string _language;
        private readonly IConstants _constants;


        /// <summary>
        /// Constructor takes the username, authentication token, language and constants
        /// </summary>
        /// <param name="username">The username</param>
        /// <param name="token">The authentication token</param>
        /// <param name="lang">Language</param>
        /// <param name="constants">Constants</param>
        public SecureAssessResourceRequestHandler(string username, string token, string lang, IConstants constants)
        {
            _username = username;
            _token = token;
            _language = lang;
            _constants = constants;
        }

        /// <summary>
        /// The request handler intercepts requests to the secure client server and sets the correct headers that is specific to the secure client instance
        /// </summary>
        /// <param name="browserControl">The browser control</param>
        /// <param name="browser">The browser instance</param>
        /// <param name="frame">The frame that hosts the instance</param>
        /// <param name="request">The actual request</param>
        /// <param name="callback">The callback to invoke once processing is complete</param>
        /// <returns>If execution should continue. In this case, CefReturnValue.Continue is always returned</returns>
        protected override CefReturnValue OnBeforeResourceLoad(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IRequest request,
            IRequestCallback callback)
        {
            // PERFORMANCE: do not set headers unless the url is to the server
            if (IsServerUrl(request.Url))
            {
                // Token and username go only to server URLs, so other hosts never receive them.
                SetHeaders(request);
            }

            // Always continues; the request is never cancelled or deferred and the callback is not
            // used.
            return CefReturnValue.Continue;
        }

        /// <summary>
        /// Whether the url addresses the server, i.e. has the same scheme, host and port as the server root and lies under its path
        /// </summary>
        /// <param name="url">The request url</param>
        /// <returns>True if the url is on the server</returns>
        private bool IsServerUrl(string url)
        {
            string root = _constants.SERVER_ROOT;
            // With no server root or no url nothing counts as the server, so no headers are added.
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(url))
            {
                return false;
            }

            Uri rootUri;
            Uri requestUri;
            // If either string is not an absolute URI, fall back to a case-insensitive prefix
            // match on the raw strings.
            if (!Uri.TryCreate(root, UriKind.Absolute, out rootUri) || !Uri.TryCreate(url, UriKind.Absolute, out requestUri))
            {
                return url.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }

            return Uri.Compare(rootUri, requestUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
                && requestUri.AbsolutePath.StartsWith(rootUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Set the required headers
        /// </summary>
        /// <param name="request">Request details</param>
        private void SetHeaders(IRequest request)
        {
            // Edits to this collection take effect only once it is assigned back to
            // request.Headers at the end.
            NameValueCollection webRequestHeaders = request.Headers;

            // Set authentication headers and custom header to indicate that the
            // request is from the candidate deliverer and should not be treated
            // as an attempt to emulate the candidate side of a cmi5 session from
            // the web
            webRequestHeaders.Add("x-secureclient-token", _token);
            webRequestHeaders.Add("x-secureclient-serverurl", _constants.SERVER_ROOT);
            webRequestHeaders.Add("x-from-real-secureclient", "indeed-it-is");
            webRequestHeaders.Add("x-secureclient-username", _username);
            // A null language is sent as the literal text "null".
            webRequestHeaders.Add("x-secureclient-lang", _language ?? "null");

            // Add additional headers to "override" existing headers
            webRequestHeaders.Add("Origin", "null");
            webRequestHeaders.Add("Accept-Language", "en-gb");
            webRequestHeaders.Add("Authorization", "Digest username = \"" + _username + "\"");

            request.Headers = webRequestHeaders;
        }
    }
}
