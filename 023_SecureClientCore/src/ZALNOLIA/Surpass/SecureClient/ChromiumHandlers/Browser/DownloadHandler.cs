using System;
using System.IO;
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// The viewer's downloads: each file goes to the user's Downloads folder.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public event EventHandler<DownloadItem> DownloadCompleted;

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            return true;
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if (callback.IsDisposed)
            {
                return;
            }

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(folder);

            using (callback)
            {
                callback.Continue(Path.Combine(folder, Path.GetFileName(downloadItem.SuggestedFileName ?? "download")), false);
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            if (downloadItem.IsComplete)
            {
                DownloadCompleted?.Invoke(this, downloadItem);
            }
        }
    }
}
