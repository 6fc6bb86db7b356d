/*
 * Provides a CefSharp load handler whose four callbacks do nothing, so a browser given this
 * handler has no custom reaction to loading-state changes, to frames starting or finishing
 * loading, or to load errors.
 */
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers
{
    public class EmptyLoadHandler : ILoadHandler
    {
        public void OnLoadingStateChange(IWebBrowser browserControl, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {
            
        }

        public void OnFrameLoadStart(IWebBrowser browserControl, FrameLoadStartEventArgs frameLoadStartArgs)
        {

        }

        public void OnFrameLoadEnd(IWebBrowser browserControl, FrameLoadEndEventArgs frameLoadEndArgs)
        {

        }

        public void OnLoadError(IWebBrowser browserControl, LoadErrorEventArgs loadErrorArgs)
        {
           
        }
    }
}
