using SecureClientCore.ExternalTools;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions
{
    /// <summary>
    /// Navigation of the client's browser to a tool address: as a page, or as a source material
    /// (the page's html inside a padded frame).
    /// </summary>
    public static class SurpassWebBrowserNavigationExtensions
    {
        public static void Navigate(this SurpassWebBrowser browser, ToolAddress address)
        {
            browser.Load(address);
        }

        public static void LoadHtmlSourceMaterial(this SurpassWebBrowser browser, ToolAddress address)
        {
            browser.LoadWithHtml(address);
        }
    }
}
