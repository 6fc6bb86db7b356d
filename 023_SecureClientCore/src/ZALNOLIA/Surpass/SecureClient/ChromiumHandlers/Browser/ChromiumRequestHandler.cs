using CefSharp;
using SecureClient.Common;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The request handler of a tool browser that may go anywhere while navigation is enabled.
    /// </summary>
    public class ChromiumRequestHandler : BaseRequestHandler
    {
        public ChromiumRequestHandler(ILogger logger, IResourceRequestHandlerFactory resourceRequestHandlerFactory, bool enableDevTools = false)
            : base(logger, resourceRequestHandlerFactory, enableDevTools)
        {
        }
    }
}
