using System;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public interface IWebViewerWhitelist
    {
        bool CheckUrlOnWhitelist(string url);

        bool CheckUrlOnWhitelist(Uri uri);
    }
}
