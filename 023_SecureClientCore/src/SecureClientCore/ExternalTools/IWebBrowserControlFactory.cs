/*
 * Creates a browser control from tool settings plus logger, communications, helpers and documents
 * service; the optional dictionary maps names to objects, the same pairs RegisterJsObject takes.
 */
using System.Collections.Generic;
using SecureClient.Common;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Utility;

namespace SecureClientCore.ExternalTools
{
    public interface IWebBrowserControlFactory
    {
        IWebBrowserControl CreateBrowserControl(ToolSettings settings,
            ILogger logger,
            ICommunications communications,
            IHelperMethods helperMethods,
            IDocumentsService documentsService,
            Dictionary<string, object> javascriptCallbackProxies = null);
    }
}
