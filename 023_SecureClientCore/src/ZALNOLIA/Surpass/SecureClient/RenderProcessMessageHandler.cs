/*
 * Receives CefSharp's render-process notifications, namely context creation and release, focus
 * changes and uncaught JavaScript exceptions, and ignores all of them, since each handler body is
 * empty.
 */
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    //----------------------------------------------------------------------
    /// <summary>
    /// RenderProcessMessageHandler Class.
    /// </summary>
    //----------------------------------------------------------------------
    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {
        public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }

        public void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
        {
        }

        /// <summary>
        /// Explicit implementation, so OnContextCreated can be reached only through the interface,
        /// unlike the three public handlers.
        /// </summary>
        void IRenderProcessMessageHandler.OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {

        }

        public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
        {
        }
    }
}
