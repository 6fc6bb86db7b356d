using System;

using SecureClientCore;
using SecureClientCore.Data;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.LocalHttpServer;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{
    internal static class SurpassWebBrowserHelper
    {
        /// <summary>
        /// Initializes the surpass <see cref="SurpassWebBrowser"/> with the <paramref name="communications"/> service, <paramref name="helperMethods"/>, and a <paramref name="documentsService"/>
        /// </summary>
        /// <remarks>
        /// This method is responsible for setting up the <see cref="SurpassWebBrowser"/> with the required dependencies for handling resource requests and render process messages. <br/>
        /// <see cref="SurpassWebBrowser.BrowserSettings"/>, <see cref="SecureClientResourceHandlerFactory"/>, and <see cref="RenderProcessMessageHandler"/>
        /// </remarks>
        public static void Initialize(
                                      SurpassWebBrowser webBrowser,
                                      ICommunications communications,
                                      IHelperMethods helperMethods,
                                      IDocumentsService documentsService,
                                      IHtmlPackageServerManager htmlPackageServerManager = null
                                     )
        {
            // Only these three are required. documentsService and htmlPackageServerManager are
            // passed on even when null.
            if (webBrowser is null)
            {
                throw new ArgumentNullException(nameof(webBrowser));
            }

            if (communications is null)
            {
                throw new ArgumentNullException(nameof(communications));
            }

            if (helperMethods is null)
            {
                throw new ArgumentNullException(nameof(helperMethods));
            }

            // Each call replaces any settings and handlers the browser already had.
            webBrowser.BrowserSettings = new SurpassBrowserSettings();

            webBrowser.ResourceRequestHandlerFactory = new SecureClientResourceHandlerFactory(communications, helperMethods, documentsService, htmlPackageServerManager);
            webBrowser.RenderProcessMessageHandler = new RenderProcessMessageHandler();
        }
    }
}
