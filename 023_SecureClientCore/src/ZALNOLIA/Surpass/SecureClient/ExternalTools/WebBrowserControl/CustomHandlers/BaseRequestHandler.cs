/*
 * Implements CefSharp's request-handler callbacks with mostly pass-through defaults, as members
 * that subclasses can override. Navigation control runs through OnBeforeBrowse, which parses the
 * target URL with IsValidUrl, checks it against AllowedUriSchemes and then consults
 * NavigationEnabled. Callbacks that receive a CEF callback object dispose it and answer at once
 * instead of completing the callback later. Resource-level handling is passed to the injected
 * factory. Renderer crashes are logged, and the error page is loaded when one was supplied.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using CefSharp;
using SecureClient.Common;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers
{
    public class BaseRequestHandler : IRequestHandler
    {
        protected const string DevToolsScheme = "chrome-devtools";

        protected readonly ILogger Logger;
        protected readonly IResourceRequestHandlerFactory ResourceRequestHandlerFactory;
        protected readonly Uri UnexpectedErrorPageUri;

        /// <summary>
        /// Protected and mutable so subclasses can extend it. IsValidUrl rejects any URL whose
        /// parsed scheme is in this list, so OnBeforeBrowse cancels navigations to these schemes.
        /// </summary>
        protected List<string> AllowedUriSchemes;

        /// <summary>
        /// This overload supplies no error page, so OnRenderProcessTerminated only logs.
        /// </summary>
        public BaseRequestHandler(
            ILogger logger, 
            IResourceRequestHandlerFactory resourceRequestHandlerFactory,
            bool enableDevTools = false) : this(logger, resourceRequestHandlerFactory, null, enableDevTools)
        {

        }

        public BaseRequestHandler(ILogger logger, 
            IResourceRequestHandlerFactory resourceRequestHandlerFactory,  
            Uri unexpectedErrorPageUri, 
            bool enableDevTools = false)
        {
            // Only the logger is required up front, because OnRenderProcessTerminated uses Logger
            // without a null check.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            Logger = logger;

            ResourceRequestHandlerFactory = resourceRequestHandlerFactory;

            UnexpectedErrorPageUri = unexpectedErrorPageUri;

            // The list is built per instance, so one subclass changing it leaves other handlers
            // untouched. With enableDevTools true the list is chrome-devtools, about and devtools.
            AllowedUriSchemes = new List<string> { DevToolsScheme , "about"};

            if (enableDevTools)
            {
                AllowedUriSchemes.Add("devtools");
            }

            // Defaults to true, so only URLs rejected by IsValidUrl are cancelled until a caller
            // sets this to false.
            NavigationEnabled = true;
        }

        public virtual bool NavigationEnabled { get; set; }

        public virtual bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request, bool userGesture, bool isRedirect)
        {
            Uri parsedUri;

            if (!IsValidUrl(request.Url, out parsedUri))
            {
                return true;
            }


            // When NavigationEnabled is false, every URL that passed the scheme check is cancelled
            // as well.
            return NavigationEnabled == false;
        }

        public virtual bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser,
            IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            // Returning false leaves the tab or window open to CEF's normal handling.
            return false;
        }

        public virtual bool OnCertificateError(IWebBrowser browserControl, IBrowser browser,
            CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // The callback is released rather than kept, and false makes CEF cancel the request
            // that hit the certificate error.
            callback.Dispose();

            return false;
        }

        public virtual void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        public virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser,
            IFrame frame, IRequest request, IRequestCallback callback)
        {
            // Continue lets the load go ahead straight away, so the callback is not needed.
            callback.Dispose();

            return CefReturnValue.Continue;
        }

        public virtual bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser,
            string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            // No credentials are supplied, so the authentication request is cancelled.
            callback.Dispose();

            return false;
        }

        public virtual void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser,
            CefTerminationStatus status)
        {
            // Address is read after the crash, so the log shows the page that was showing when the
            // renderer ended.
            Logger.LogError(string.Format("OnRenderProcessTerminated -- Url: {0}, Status: {1}", browserControl.Address, status));

            if (UnexpectedErrorPageUri != null)
            {
                // Loading the error page replaces the dead page. This is skipped when the short
                // constructor was used, because the URI is then null.
                browserControl.Load(UnexpectedErrorPageUri.AbsoluteUri);
            }
        }

        public virtual bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl,
            long newSize, IRequestCallback callback)
        {
            // The quota increase is refused immediately.
            callback.Dispose();

            return false;
        }

        public virtual void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, ref string newUrl)
        {
        }

        public virtual bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return false;
        }

        public virtual void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public virtual bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request, IResponse response)
        {
            return false;
        }

        public virtual IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser,
            IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        public virtual void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        /// <summary>
        /// Returning false leaves client-certificate selection to CEF's default behaviour.
        /// </summary>
        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response, ref string newUrl)
        {
        }

        /// <summary>
        /// Cookies are allowed in both directions for every request.
        /// </summary>
        public bool CanGetCookies(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request)
        {
            return true;
        }

        public bool CanSetCookie(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return true;
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // Every resource request is passed to the injected factory. SurpassWebBrowserFactory
            // passes the browser's own factory into this handler.
            return ResourceRequestHandlerFactory.GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);
        }

        protected virtual bool IsValidUrl(string url, out Uri parsedUri)
        {
            // Uri.Scheme is reported in lower case, so List.Contains matches it against the
            // lower-case entries.
            return Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out parsedUri)
                   && AllowedUriSchemes.Contains(parsedUri.Scheme) == false;
        }
    }
}
