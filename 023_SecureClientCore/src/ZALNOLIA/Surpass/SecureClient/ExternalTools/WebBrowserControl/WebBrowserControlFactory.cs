/*
 * Acts as the shared entry point that turns ToolSettings into a wrapped Chromium browser control.
 * Stand-alone media get the restricted browser from SurpassWebBrowserFactory, and other media get
 * the plain one. HTML-resilience tools that are not stand-alone are also connected to the
 * communications, helper and document services. The result is wrapped in a
 * ChromiumBrowserWrapperControl docked as the settings specify.
 */
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using CefSharp;
using CefSharp.WinForms;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;
using SecureClientCore.Utility;
using System.Collections.Generic;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl
{
    public class WebBrowserControlFactory : IWebBrowserControlFactory
    {
        private static WebBrowserControlFactory _instance;
        public static WebBrowserControlFactory Instance
        {
            get
            {
                // The instance is created on first read and the same one is returned on every
                // later read.
                if (_instance == null)
                {
                    _instance = new WebBrowserControlFactory();
                }

                return _instance;
            }
        }

        public IWebBrowserControl CreateBrowserControl(
            ToolSettings settings,
            ILogger logger,
            ICommunications communications, 
            IHelperMethods helperMethods, 
            IDocumentsService documentsService,
            Dictionary<string,object> javascriptCallbackProxies = null)
        {
            var externalToolMediaType = settings.MediaType;

            var browser = (externalToolMediaType == ExternalToolMediaType.StandAlone) ?
                 SurpassWebBrowserFactory.InitializeRestrictedBrowserControl(settings, logger, javascriptCallbackProxies) :
                 SurpassWebBrowserFactory.InitializeBrowserControl(settings, javascriptCallbackProxies);

            // Stand-alone HTML-resilience tools skip this step; GetBrowserControl has already set
            // their tool name directly.
            if (settings.IsHtmlResilience && settings.MediaType != ExternalToolMediaType.StandAlone)
            {
                SurpassWebBrowserHelper.Initialize(browser, communications, helperMethods, documentsService);
            }

            return new ChromiumBrowserWrapperControl(browser, logger, settings)
            {
                Dock = settings.DockStyle
            };
        }
    }
}
