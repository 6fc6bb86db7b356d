/*
 * Browser settings whose one change from the base is UTF-8 as the default text encoding.
 */
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{
    public class SurpassBrowserSettings : BrowserSettings
    {
        public SurpassBrowserSettings() : base(false)
        {
            DefaultEncoding = "UTF-8";
        }
    }
}
