/*
 * Handles CefSharp browser downloads for the client. Before a download starts, it can record the
 * URL against the last focused item and picks a target path. If a file is already at that path, it
 * reports that file as finished; otherwise it tells Chromium to save to the path. When Chromium
 * reports completion, it closes any popup, raises OnDownloadFinished with ids read from the URL
 * query, drops the download record and unblocks the file. WebBrowser2 attaches a COM event sink to
 * the WinForms WebBrowser so navigation errors surface as a .NET event.
 */
using System;
using SecureClientCore;
using SecureClientCore.Utility;
using System.Security.Policy;
using SecureClientCore.Utility.Items;
using System.Web;
using CefSharp;
using SecureClientCore.Model.ExamStructure;
using System.IO;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class ChromiumDownloadHandler : IDownloadHandler
    {
        /// <summary>
        /// Candidate paths at or above this length make BuildDownloadPath cut the extension off by
        /// substring and check existence with UncFileExists instead of File.Exists.
        /// </summary>
        private const int MaxPathLength = 140;

        private readonly string _downloadFolder;
        private readonly IItemWorkspaceManager _itemWorkspaceManager;
        private readonly IExamStructureStorage _examStructureStorage;
        private readonly bool _useItemWorkspaceManager;
        private readonly IHelperMethods _helperMethods;
        /// <summary>
        /// Set by StartTheDownload to the suggested name, or empty, just before
        /// GenerateDownloadingPath reads it; so when SuggestedFileName is empty, the fallback name
        /// is also empty.
        /// </summary>
        private string _fileName;

        public event EventHandler<ChromiumDownloadHandlerEventArgs> OnDownloadFinished;

        public ChromiumDownloadHandler(string downloadFolder, IHelperMethods helperMethods, IItemWorkspaceManager itemWorkspaceManager, bool useItemWorkspaceManager, IExamStructureStorage examStructureStorage)
        {
            _downloadFolder = downloadFolder;
            _helperMethods = helperMethods;
            _itemWorkspaceManager = itemWorkspaceManager;
            _useItemWorkspaceManager = useItemWorkspaceManager;
            _examStructureStorage = examStructureStorage;
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser,
                                     DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // The URL is recorded against the focused item before path generation, because
            // GenerateDownloadingPath finds the owning item through FindItemByDownload using this
            // URL.
            if (_useItemWorkspaceManager)
                _examStructureStorage.AddDownload(_examStructureStorage.LastFocusedItemId, downloadItem.Url);

            StartTheDownload(browser, downloadItem, callback);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser,
            DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // This callback fires repeatedly with progress, so everything below runs only once the
            // item reports completion.
            if (!downloadItem.IsComplete)
                return;

            if (browser.IsPopup)
            {
                browser.CloseBrowser(true);
            }

            var path = downloadItem.FullPath;
            // Query parameters absent from the URL come back as null in the event arguments.
            var fileInfo = GetFileDownloadInfoByUrl(downloadItem.Url);

            // Order matters: subscribers get the event before the download record is removed and
            // the file is unblocked.
            void Action()
            {
                RaiseDownloadFinishedEvent(new ChromiumDownloadHandlerEventArgs(
                    path,
                    fileInfo.FileId,
                    fileInfo.ManageUploadId,
                    fileInfo.IsSourceMaterial
                ));

                _examStructureStorage.RemoveDownload(downloadItem.Url);

                _helperMethods.UnblockFile(path);
            }

            Action();
        }

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            // Every download request is allowed; no filtering by URL or method happens here.
            return true;
        }

        private static string BuildPath(string path, int number, string extension)
        {
            // For example, path "C:\w\report", number 2 and extension ".pdf" give "C:\w\report
            // (2).pdf".
            return string.Format(@"{0} ({1}){2}", path, number, extension);
        }

        private static DownloadFileInfo GetFileDownloadInfoByUrl(string url)
        {
            var fileDownloadInfo = new DownloadFileInfo();

            // The Uri constructor throws on a relative or malformed URL, so the download URL must
            // be absolute.
            var uri = new Uri(url);
            var query = HttpUtility.ParseQueryString(uri.Query);

            fileDownloadInfo.FileId = query.Get("fileId");
            fileDownloadInfo.ManageUploadId = query.Get("manageUploadId");
            // The value is kept as the raw query string and not parsed to a boolean.
            fileDownloadInfo.IsSourceMaterial = query.Get("IsSourceMaterial");

            return fileDownloadInfo;
        }

        private void StartTheDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            _fileName = string.IsNullOrEmpty(downloadItem.SuggestedFileName)
                ? string.Empty
                : downloadItem.SuggestedFileName;

            string path;
            path = GenerateDownloadingPath(downloadItem);

            // A file already at the path means Chromium is never told to continue. The existing
            // file is reported as finished, and this branch does not unblock it.
            if (File.Exists(path))
            {
                if (browser.IsPopup)
                {
                    browser.CloseBrowser(true);
                }

                var fileInfo = GetFileDownloadInfoByUrl(downloadItem.Url);
                void Action()
                {
                    RaiseDownloadFinishedEvent(
                        new ChromiumDownloadHandlerEventArgs(path, fileInfo.FileId,
                            fileInfo.ManageUploadId, fileInfo.IsSourceMaterial));
                    _examStructureStorage.RemoveDownload(downloadItem.Url);
                }

                Action();
                return;
            }

            // The path is passed with the save dialog off, and the using block disposes the
            // callback after Continue.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    callback.Continue(path, false);
                }
            }
        }

        private string GenerateDownloadingPath(DownloadItem downloadItem)
        {
            string path = null;

            // Only the leaf name is kept, so directory parts in the suggested name cannot move the
            // file out of the chosen folder.
            string fileName = GetLeafFileName(
                string.IsNullOrEmpty(downloadItem.SuggestedFileName) ? _fileName : downloadItem.SuggestedFileName);

            // checking that the download is coming from the CMS and isn't just arbitrary content to run with the client
            if (_useItemWorkspaceManager)
            {
                // A download goes to an item workspace only when its URL maps to a known item that
                // is a manual file attach item. That folder is created if needed, and the name
                // gets a numbered suffix when taken.
                var referencedUploadItem = _examStructureStorage.FindItemByDownload(downloadItem.Url);

                if (referencedUploadItem != null)
                {
                    if (_examStructureStorage.IsManualFileAttachItem(referencedUploadItem.ItemId))
                    {
                        string scructureUploadDirectoryByItemId =
                            _itemWorkspaceManager.GetItemWorkspacePath(referencedUploadItem.ItemId);
                        Directory.CreateDirectory(scructureUploadDirectoryByItemId);
                        return BuildDownloadPath(Path.Combine(scructureUploadDirectoryByItemId, fileName));
                    }
                }
            }

            // Each URL gets its own subfolder named by its hash, so the same URL always maps to
            // the same path. A repeat download then hits the File.Exists branch in
            // StartTheDownload, unless it is a candidate upload.
            var urlHash = downloadItem.Url.GetSha256Hash();
            path = Path.Combine(_downloadFolder, urlHash, fileName);

            var urlContentInfo = new ContentInfo(downloadItem.Url);
            // Candidate uploads are renumbered on collision, so each download of one gets its own
            // file.
            if (urlContentInfo.IsCandidateUpload)
                return BuildDownloadPath(path);

            return path;
        }

        private static string GetLeafFileName(string fileName)
        {
            var name = Path.GetFileName(fileName ?? string.Empty) ?? string.Empty;
            // Names made only of dots and spaces become empty. For example, "..." gives "" and
            // "a\b.txt" gives "b.txt".
            return name.TrimEnd('.', ' ').Length == 0 ? string.Empty : name;
        }

        private void RaiseDownloadFinishedEvent(ChromiumDownloadHandlerEventArgs eventArgs)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a null reference.
            var handlers = OnDownloadFinished;
            handlers?.Invoke(this, eventArgs);
        }

        /// <summary>
        ///     This method addresses a bug in Chromium where downloading a file with the same name as an existing file will
        ///     silently fail.
        ///     See https://code.google.com/p/chromiumembedded/issues/detail?id=1151.
        /// </summary>
        /// <param name="downloadPath">Intended download path.</param>
        /// <returns>Modified download path that avoids any conflicts with existing files.</returns>
        private string BuildDownloadPath(string downloadPath)
        {
            bool pathLengthValidation = downloadPath.Length >= MaxPathLength;
            var extension = Path.GetExtension(downloadPath);
            // Short paths rebuild the stem from the directory and the name without extension. Long
            // paths strip the extension length from the end. For example, "C:\w\file.txt" gives
            // stem "C:\w\file" and extension ".txt".
            var path = pathLengthValidation ? downloadPath.Substring(0, downloadPath.Length - extension.Length) : Path.Combine(Path.GetDirectoryName(downloadPath), Path.GetFileNameWithoutExtension(downloadPath));

            var pathNumber = 0;
            // The loop tries "C:\w\file (1).txt", then "(2)" and so on until no file exists.
            // Length is checked again for each candidate because the suffix can push it past the
            // limit.
            while (pathLengthValidation ? _helperMethods.UncFileExists(downloadPath) : File.Exists(downloadPath))
            {
                pathNumber++;
                downloadPath = BuildPath(path, pathNumber, extension);
                pathLengthValidation = downloadPath.Length >= MaxPathLength;
            }

            return downloadPath;
        }

        /// <summary>
        /// Holds the raw fileId, manageUploadId and IsSourceMaterial query values of a download
        /// URL.
        /// </summary>
        private sealed class DownloadFileInfo
        {
            public string FileId { get; set; }
            public string ManageUploadId { get; set; }
            public string IsSourceMaterial { get; set; }
        }
    }

    /// <summary>
    /// Extends <see cref="System.Windows.Forms.WebBrowser"/> to expose additional events.
    /// Please see http://stackoverflow.com/questions/2657429/how-to-trap-error-messages-in-webbrowser-control for the original implementation.
    /// </summary>
    public class WebBrowser2 : System.Windows.Forms.WebBrowser
    {
        /// <summary>
        /// Keeps the COM connection point alive while the sink is attached; DetachSink disconnects
        /// and clears it.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie _cookie;
        private WebBrowser2EventHelper _helper;
        public event WebBrowserNavigateErrorEventHandler NavigateError;

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            // Call the base class.
            base.CreateSink();

            // Listen for events.
            _helper = new WebBrowser2EventHelper(this);
            // Connects the helper to the ActiveX control's DWebBrowserEvents2 source, so COM
            // NavigateError calls reach the helper.
            _cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ActiveXInstance, _helper, typeof(DWebBrowserEvents2));
        }

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            // Disconnect.
            if (_cookie != null)
            {
                _cookie.Disconnect();
                _cookie = null;
            }
            base.DetachSink();
        }

        /// <summary>
        /// Derived classes can override this to handle errors before or instead of raising the
        /// event.
        /// </summary>
        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            NavigateError?.Invoke(this, e);
        }

        private class WebBrowser2EventHelper : System.Runtime.InteropServices.StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly WebBrowser2 _parent;

            public WebBrowser2EventHelper(WebBrowser2 parent)
            {
                _parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                // The casts expect url and frame as strings and statusCode as an int; any other
                // runtime type throws InvalidCastException.
                _parent.OnNavigateError(new WebBrowserNavigateErrorEventArgs((string)url, (string)frame, (int)statusCode, cancel));
            }
        }
    }
}
