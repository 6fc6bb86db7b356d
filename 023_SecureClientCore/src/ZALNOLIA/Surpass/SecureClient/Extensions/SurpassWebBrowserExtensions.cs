using CefSharp;
using SecureClientCore.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;

namespace ZALNOLIA.Surpass.SecureClient.Extensions
{
    /// <summary>
    /// Set-up helpers for the client's browsers: the .NET objects pages may call, the origins a tool
    /// page may reach, and the tool name a browser keeps for the page it shows.
    /// </summary>
    public static class SurpassWebBrowserExtensions
    {
        /// <summary>
        /// Binds an object the page can call under the given name.
        /// </summary>
        public static void RegisterJsObjectInRepository(this IWebBrowser browser, string name, object objectToBind)
        {
            if (browser.JavascriptObjectRepository.IsBound(name))
            {
                return;
            }

            browser.JavascriptObjectRepository.Register(name, objectToBind, isAsync: true);
        }

        /// <summary>
        /// Lets the tool's own origin reach the sites it loads from (a stand-alone tool page is
        /// served from its own address).
        /// </summary>
        public static void AddAccessControlOrigin(this SurpassWebBrowser browser, ToolAddress toolAddress)
        {
            if (toolAddress == null || !System.Uri.TryCreate(toolAddress.Address, System.UriKind.Absolute, out System.Uri uri))
            {
                return;
            }

            string origin = uri.GetLeftPart(System.UriPartial.Authority);
            Cef.AddCrossOriginWhitelistEntry(origin, "https", string.Empty, true);
            Cef.AddCrossOriginWhitelistEntry(origin, "http", string.Empty, true);
        }

        /// <summary>
        /// Keeps the tool's name as the browser's current tool name whatever address it moves to.
        /// </summary>
        public static void SetCurrentToolNameWriter(this SurpassWebBrowser browser, ToolAddress toolAddress)
        {
            browser.CurrentToolName = toolAddress.ToolName;
            browser.AddressChanged += (sender, args) => browser.CurrentToolName = toolAddress.ToolName;
        }

        /// <summary>
        /// Loads a tool address in the browser.
        /// </summary>
        public static void LoadUri(this SurpassWebBrowser browser, ToolAddress toolAddress)
        {
            browser.Load(toolAddress);
        }
    }
}
