/*
 * Returns the single resource handler passed to the constructor for every request, whatever
 * browser, frame or request is asked about. No null check is made on that handler.
 */
using CefSharp;
using CefSharp.Handler;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public class GenericResourceRequestHandler : ResourceRequestHandler
    {
        private readonly IResourceHandler _resourceHandler;

        public GenericResourceRequestHandler(IResourceHandler resourceHandler)
        {
            _resourceHandler = resourceHandler;
        }

        protected override IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return _resourceHandler;
        }
    }
}
