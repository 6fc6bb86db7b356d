/*
 * Removes the view-source, print, reload and reload-without-cache entries from the CefSharp
 * context menu before it is shown. Every other callback returns false or does nothing, so the menu
 * is still shown and handled by the default behavior.
 */
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class CustomChromiumMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            model.Remove(CefMenuCommand.ViewSource);
            model.Remove(CefMenuCommand.Print);
            model.Remove(CefMenuCommand.Reload);
            model.Remove(CefMenuCommand.ReloadNoCache);
        }

        /// <summary>
        /// Returning false leaves every selected command to CefSharp's default handling.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {

        }

     

        /// <summary>
        /// Returning false lets CefSharp show its own menu, already trimmed in OnBeforeContextMenu.
        /// </summary>
        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }
    }
}
