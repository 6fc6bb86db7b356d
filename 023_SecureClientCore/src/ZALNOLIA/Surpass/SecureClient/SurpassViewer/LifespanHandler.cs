/*
 * Stops the embedded browser from opening popup windows and hands each popup's target URL to the
 * subscribers of PopupRequest, so the host decides what to do with it. The other lifespan
 * callbacks take no action.
 */
using System;
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient.SurpassViewer
{
    public class LifespanHandler : ILifeSpanHandler
    {
        public event Action<string> PopupRequest;

        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return true;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        public bool OnBeforePopup(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            string targetUrl,
            string targetFrameName,
            WindowOpenDisposition targetDisposition,
            bool userGesture,
            IPopupFeatures popupFeatures,
            IWindowInfo windowInfo,
            IBrowserSettings browserSettings,
            ref bool noJavascriptAccess,
            out IWebBrowser newBrowser)
        {
            // Subscribers get the URL before the popup is cancelled. With no subscriber attached,
            // the request is simply dropped.
            PopupRequest?.Invoke(targetUrl);
            newBrowser = null;
            return true;
        }
    }
}
