// A stand-in for the CefSharp browser engine (not served). There is no Chromium here: this browser
// keeps the address and the history, and loads a page by sending the request through the client's
// own handlers as the engine does (request handler OnBeforeBrowse, the resource request handler from
// the request handler or the resource request handler factory, OnBeforeResourceLoad, the resource
// handler's answer), falling back to the network or the file system when no handler answers. The
// page's own resources (img/script/link/iframe addresses) are requested the same way. No page script
// runs; scripts reach the .NET objects bound in the JavascriptObjectRepository.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CefSharp.WinForms;

namespace CefSharp
{
    internal sealed class StandInBrowser : IBrowser
    {
        private static readonly TimeSpan HandlerTimeout = TimeSpan.FromSeconds(60);
        private static readonly Regex TitlePattern = new Regex(@"<title[^>]*>(?<title>.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ResourcePattern = new Regex(
            @"<(?:img|script|link|iframe|source|embed|audio|video)\b[^>]*?\b(?:src|href)\s*=\s*[""'](?<url>[^""'#]+)[""']",
            RegexOptions.IgnoreCase);
        private static int _lastIdentifier;

        private readonly ChromiumWebBrowser _control;
        private readonly StandInFrame _mainFrame;
        private readonly StandInBrowserHost _host;
        private readonly object _navigationLock = new object();
        private readonly List<HistoryEntry> _history = new List<HistoryEntry>();
        private int _historyIndex = -1;
        private int _generation;

        public StandInBrowser(ChromiumWebBrowser control, bool isPopup = false)
        {
            _control = control;
            Identifier = Interlocked.Increment(ref _lastIdentifier);
            IsPopup = isPopup;
            _mainFrame = new StandInFrame(this, control.JavascriptObjectRepository as JavascriptObjectRepository);
            _host = new StandInBrowserHost(this, control);
        }

        public int Identifier { get; }
        public bool IsPopup { get; }
        public bool IsLoading { get; private set; }
        public bool IsClosed { get; private set; }
        public IFrame MainFrame => _mainFrame;

        public bool CanGoBack
        {
            get { lock (_history) { return _historyIndex > 0; } }
        }

        public bool CanGoForward
        {
            get { lock (_history) { return _historyIndex >= 0 && _historyIndex < _history.Count - 1; } }
        }

        /// <summary>The last page's text, its resources' answers (URL and status) and its status.</summary>
        internal string DocumentText => _mainFrame.Document;

        internal IReadOnlyList<KeyValuePair<string, int>> Resources => _mainFrame.Resources;

        public IBrowserHost GetHost() => IsClosed ? null : _host;

        public List<long> GetFrameIdentifiers()
        {
            return IsClosed || _mainFrame.Url == null ? new List<long>() : new List<long> { _mainFrame.Identifier };
        }

        public void GoBack() => MoveInHistory(-1);

        public void GoForward() => MoveInHistory(1);

        public void Reload(bool ignoreCache = false)
        {
            HistoryEntry entry;
            lock (_history)
            {
                if (_historyIndex < 0)
                {
                    return;
                }

                entry = _history[_historyIndex];
            }

            Start(entry, false);
        }

        public void StopLoad()
        {
            Interlocked.Increment(ref _generation);
        }

        public void CloseBrowser(bool forceClose)
        {
            if (IsClosed)
            {
                return;
            }

            ILifeSpanHandler handler = _control.LifeSpanHandler;
            if (!forceClose && handler != null && handler.DoClose(_control, this) == false)
            {
                return;
            }

            StopLoad();
            IsClosed = true;
            handler?.OnBeforeClose(_control, this);
        }

        /// <summary>Loads a URL (html == null) or the given page text under a URL.</summary>
        internal void LoadDocument(string url, string html)
        {
            Start(new HistoryEntry(url, html), true);
        }

        internal Task<JavascriptResponse> Evaluate(string script)
        {
            var repository = _control.JavascriptObjectRepository as JavascriptObjectRepository;
            return Task.Run(() => repository.Evaluate(script));
        }

        private void MoveInHistory(int step)
        {
            HistoryEntry entry;
            lock (_history)
            {
                int index = _historyIndex + step;
                if (index < 0 || index >= _history.Count)
                {
                    return;
                }

                _historyIndex = index;
                entry = _history[index];
            }

            Start(entry, false);
        }

        private void Start(HistoryEntry entry, bool addToHistory)
        {
            if (IsClosed)
            {
                return;
            }

            int generation = Interlocked.Increment(ref _generation);
            IsLoading = true;
            Task.Run(() => Navigate(entry, addToHistory, generation));
        }

        private void Navigate(HistoryEntry entry, bool addToHistory, int generation)
        {
            lock (_navigationLock)
            {
                if (generation != _generation)
                {
                    return;
                }

                try
                {
                    NavigateCore(entry, addToHistory, generation);
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    _control.OnLoadError(new LoadErrorEventArgs(this, _mainFrame, CefErrorCode.Failed, ex.Message, entry.Url));
                }
            }
        }

        private void NavigateCore(HistoryEntry entry, bool addToHistory, int generation)
        {
            string url = entry.Url ?? "about:blank";
            var request = new Request(url, "GET", _mainFrame.Url);

            if (entry.Html == null && _control.RequestHandler != null
                && _control.RequestHandler.OnBeforeBrowse(_control, this, _mainFrame, request, false, false))
            {
                // still loading only if a newer navigation (such as a redirect the handler asked for) is waiting
                IsLoading = generation != _generation;
                _control.OnLoadError(new LoadErrorEventArgs(this, _mainFrame, CefErrorCode.Aborted, "ERR_ABORTED", url));
                return;
            }

            if (addToHistory)
            {
                lock (_history)
                {
                    _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                    _history.Add(entry);
                    _historyIndex = _history.Count - 1;
                }
            }

            _mainFrame.Url = url;
            _mainFrame.Resources = new List<KeyValuePair<string, int>>();
            _control.OnAddressChanged(new AddressChangedEventArgs(this, url));

            IsLoading = true;
            _control.OnLoadingStateChanged(new LoadingStateChangedEventArgs(this, CanGoBack, CanGoForward, true));
            _control.OnFrameLoadStart(new FrameLoadStartEventArgs(this, _mainFrame, url));

            int statusCode = 200;
            string document = entry.Html;
            if (document == null)
            {
                ResourceResult result = Fetch(request, true);
                if (result.ErrorCode != CefErrorCode.None)
                {
                    IsLoading = false;
                    _control.OnLoadError(new LoadErrorEventArgs(this, _mainFrame, result.ErrorCode, result.ErrorText, url));
                    _control.OnLoadingStateChanged(new LoadingStateChangedEventArgs(this, CanGoBack, CanGoForward, false));
                    return;
                }

                statusCode = result.StatusCode;
                if (IsDownload(result) && _control.DownloadHandler != null)
                {
                    Download(request, result);
                    IsLoading = false;
                    _control.OnLoadingStateChanged(new LoadingStateChangedEventArgs(this, CanGoBack, CanGoForward, false));
                    return;
                }

                document = result.Text;
            }

            if (generation != _generation)
            {
                return;
            }

            _mainFrame.Document = document;
            _control.RenderProcessMessageHandler?.OnContextCreated(_control, this, _mainFrame);

            Match title = TitlePattern.Match(document ?? string.Empty);
            string titleText = title.Success ? WebUtility.HtmlDecode(title.Groups["title"].Value.Trim()) : url;
            _control.OnTitleChanged(new TitleChangedEventArgs(titleText));
            _control.ShowDocument(url, titleText, document);

            foreach (string resourceUrl in GetResourceUrls(url, document))
            {
                if (generation != _generation)
                {
                    return;
                }

                ResourceResult resource = Fetch(new Request(resourceUrl, "GET", url), false);
                _mainFrame.Resources.Add(new KeyValuePair<string, int>(resourceUrl, resource.ErrorCode == CefErrorCode.None ? resource.StatusCode : (int)resource.ErrorCode));
            }

            _control.RequestHandler?.OnDocumentAvailableInMainFrame(_control, this);
            _control.OnFrameLoadEnd(new FrameLoadEndEventArgs(this, _mainFrame, url, statusCode));

            IsLoading = false;
            _control.OnLoadingStateChanged(new LoadingStateChangedEventArgs(this, CanGoBack, CanGoForward, false));
        }

        private static IEnumerable<string> GetResourceUrls(string pageUrl, string document)
        {
            if (string.IsNullOrEmpty(document) || !Uri.TryCreate(pageUrl, UriKind.Absolute, out Uri baseUri))
            {
                yield break;
            }

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in ResourcePattern.Matches(document))
            {
                string value = WebUtility.HtmlDecode(match.Groups["url"].Value.Trim());
                if (value.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                    || value.StartsWith("data:", StringComparison.OrdinalIgnoreCase)
                    || value.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (baseUri.Scheme == "data" && !Uri.IsWellFormedUriString(value, UriKind.Absolute))
                {
                    continue;
                }

                if (Uri.TryCreate(baseUri, value, out Uri resourceUri) && seen.Add(resourceUri.AbsoluteUri))
                {
                    yield return resourceUri.AbsoluteUri;
                }
            }
        }

        /// <summary>Gets one answer the way the engine does: the client's handlers first, then the default loader.</summary>
        internal ResourceResult Fetch(IRequest request, bool isNavigation)
        {
            bool disableDefaultHandling = false;
            string initiator = isNavigation ? null : _mainFrame.Url;

            IResourceRequestHandler resourceRequestHandler = _control.RequestHandler?.GetResourceRequestHandler(
                _control, this, _mainFrame, request, isNavigation, false, initiator, ref disableDefaultHandling);

            IResourceRequestHandlerFactory factory = _control.ResourceRequestHandlerFactory;
            if (resourceRequestHandler == null && factory != null && factory.HasHandlers)
            {
                resourceRequestHandler = factory.GetResourceRequestHandler(
                    _control, this, _mainFrame, request, isNavigation, false, initiator, ref disableDefaultHandling);
            }

            if (resourceRequestHandler != null)
            {
                using (var callback = new StandInRequestCallback())
                {
                    CefReturnValue beforeLoad = resourceRequestHandler.OnBeforeResourceLoad(_control, this, _mainFrame, request, callback);
                    if (beforeLoad == CefReturnValue.ContinueAsync)
                    {
                        beforeLoad = callback.Wait(HandlerTimeout) && callback.Allowed ? CefReturnValue.Continue : CefReturnValue.Cancel;
                    }

                    if (beforeLoad == CefReturnValue.Cancel)
                    {
                        return ResourceResult.Error(CefErrorCode.Aborted, "ERR_ABORTED");
                    }
                }

                IResourceHandler resourceHandler = resourceRequestHandler.GetResourceHandler(_control, this, _mainFrame, request);
                if (resourceHandler != null)
                {
                    return RunResourceHandler(resourceHandler, request, isNavigation);
                }
            }

            if (disableDefaultHandling)
            {
                return ResourceResult.Error(CefErrorCode.Aborted, "ERR_ABORTED");
            }

            return DefaultLoader.Load(request);
        }

        private ResourceResult RunResourceHandler(IResourceHandler handler, IRequest request, bool isNavigation)
        {
            try
            {
                var callback = new StandInCallback();
                CefReturnValue started = handler.ProcessRequestAsync(request, callback);
                if (started == CefReturnValue.Cancel)
                {
                    return ResourceResult.Error(CefErrorCode.Aborted, "ERR_ABORTED");
                }

                if (started == CefReturnValue.ContinueAsync && !callback.Wait(HandlerTimeout))
                {
                    handler.Cancel();
                    return ResourceResult.Error(CefErrorCode.Aborted, "ERR_TIMED_OUT");
                }

                if (callback.Cancelled)
                {
                    return ResourceResult.Error(CefErrorCode.Aborted, "ERR_ABORTED");
                }

                var response = new Response();
                handler.GetResponseHeaders(response, out long responseLength, out string redirectUrl);
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    return Fetch(new Request(redirectUrl, "GET", request.Url), isNavigation);
                }

                byte[] body = new byte[0];
                Stream stream = handler.GetResponseStream();
                if (stream != null)
                {
                    using (var copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        body = copy.ToArray();
                    }
                }

                if (responseLength >= 0 && responseLength < body.Length)
                {
                    body = body.Take((int)responseLength).ToArray();
                }

                return new ResourceResult(response.StatusCode, response.MimeType, response.Charset, body, response.Headers);
            }
            finally
            {
                handler.Dispose();
            }
        }

        private static bool IsDownload(ResourceResult result)
        {
            string disposition = result.Headers?["Content-Disposition"];
            if (!string.IsNullOrEmpty(disposition) && disposition.TrimStart().StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            string mimeType = (result.MimeType ?? string.Empty).ToLowerInvariant();
            return mimeType.Length > 0
                   && !mimeType.StartsWith("text/")
                   && !mimeType.StartsWith("image/")
                   && !mimeType.Contains("html")
                   && !mimeType.Contains("xml")
                   && !mimeType.Contains("json")
                   && !mimeType.Contains("javascript");
        }

        private void Download(IRequest request, ResourceResult result)
        {
            IDownloadHandler handler = _control.DownloadHandler;
            if (!handler.CanDownload(_control, this, request.Url, request.Method))
            {
                return;
            }

            string fileName = Path.GetFileName(new Uri(request.Url).LocalPath);
            Match disposition = Regex.Match(result.Headers?["Content-Disposition"] ?? string.Empty, @"filename\s*=\s*""?(?<name>[^"";]+)""?", RegexOptions.IgnoreCase);
            if (disposition.Success)
            {
                fileName = disposition.Groups["name"].Value.Trim();
            }

            var item = new DownloadItem
            {
                Id = (int)request.Identifier,
                Url = request.Url,
                OriginalUrl = request.Url,
                SuggestedFileName = fileName,
                MimeType = result.MimeType,
                TotalBytes = result.Body.Length,
                IsInProgress = true
            };

            using (var callback = new StandInBeforeDownloadCallback())
            {
                handler.OnBeforeDownload(_control, this, item, callback);
                if (callback.DownloadPath == null)
                {
                    return;
                }

                item.FullPath = callback.DownloadPath;
            }

            File.WriteAllBytes(item.FullPath, result.Body);
            item.ReceivedBytes = result.Body.Length;
            item.IsInProgress = false;
            item.IsComplete = true;

            using (var callback = new StandInDownloadItemCallback())
            {
                handler.OnDownloadUpdated(_control, this, item, callback);
            }
        }

        private sealed class HistoryEntry
        {
            public HistoryEntry(string url, string html)
            {
                Url = url ?? (html == null ? null : "data:text/html," + Uri.EscapeDataString(html));
                Html = html;
            }

            public string Url { get; }
            public string Html { get; }
        }
    }

    internal sealed class ResourceResult
    {
        public ResourceResult(int statusCode, string mimeType, string charset, byte[] body, NameValueCollection headers)
        {
            StatusCode = statusCode;
            MimeType = mimeType;
            Charset = charset;
            Body = body ?? new byte[0];
            Headers = headers ?? new NameValueCollection();
        }

        public CefErrorCode ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
        public int StatusCode { get; }
        public string MimeType { get; }
        public string Charset { get; }
        public byte[] Body { get; }
        public NameValueCollection Headers { get; }

        public string Text
        {
            get
            {
                Encoding encoding = Encoding.UTF8;
                if (!string.IsNullOrEmpty(Charset))
                {
                    try { encoding = Encoding.GetEncoding(Charset); } catch (ArgumentException) { }
                }

                return encoding.GetString(Body);
            }
        }

        public static ResourceResult Error(CefErrorCode code, string text)
        {
            return new ResourceResult(0, null, null, null, null) { ErrorCode = code, ErrorText = text };
        }
    }

    /// <summary>What the engine does with a request no handler answers: the file system, data: URLs or the network.</summary>
    internal static class DefaultLoader
    {
        public static ResourceResult Load(IRequest request)
        {
            if (!Uri.TryCreate(request.Url, UriKind.Absolute, out Uri uri))
            {
                return ResourceResult.Error(CefErrorCode.InvalidUrl, "ERR_INVALID_URL");
            }

            switch (uri.Scheme.ToLowerInvariant())
            {
                case "about":
                    return new ResourceResult(200, "text/html", null, new byte[0], null);
                case "data":
                    return LoadData(request.Url);
                case "file":
                    return LoadFile(uri);
                case "http":
                case "https":
                    return LoadHttp(request, uri);
                default:
                    return ResourceResult.Error(CefErrorCode.UnknownUrlScheme, "ERR_UNKNOWN_URL_SCHEME");
            }
        }

        private static ResourceResult LoadData(string url)
        {
            int comma = url.IndexOf(',');
            if (comma < 0)
            {
                return ResourceResult.Error(CefErrorCode.InvalidUrl, "ERR_INVALID_URL");
            }

            string header = url.Substring(5, comma - 5);
            string data = url.Substring(comma + 1);
            bool base64 = header.EndsWith(";base64", StringComparison.OrdinalIgnoreCase);
            string mimeType = header.Split(';')[0];
            byte[] body = base64 ? Convert.FromBase64String(data) : Encoding.UTF8.GetBytes(Uri.UnescapeDataString(data));
            return new ResourceResult(200, string.IsNullOrEmpty(mimeType) ? "text/plain" : mimeType, null, body, null);
        }

        private static ResourceResult LoadFile(Uri uri)
        {
            string path = uri.LocalPath;
            if (!File.Exists(path))
            {
                return ResourceResult.Error(CefErrorCode.FileNotFound, "ERR_FILE_NOT_FOUND");
            }

            return new ResourceResult(200, System.Web.MimeMapping.GetMimeMapping(path), null, File.ReadAllBytes(path), null);
        }

        private static ResourceResult LoadHttp(IRequest request, Uri uri)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.Method = request.Method ?? "GET";
            webRequest.CookieContainer = Cef.Cookies;
            webRequest.AllowAutoRedirect = true;
            webRequest.Timeout = 30000;

            if (request.Headers != null)
            {
                foreach (string name in request.Headers.AllKeys)
                {
                    string value = request.Headers[name];
                    try
                    {
                        switch (name.ToLowerInvariant())
                        {
                            case "accept": webRequest.Accept = value; break;
                            case "content-type": webRequest.ContentType = value; break;
                            case "referer": webRequest.Referer = value; break;
                            case "user-agent": webRequest.UserAgent = value; break;
                            case "host":
                            case "connection":
                            case "content-length":
                                break;
                            default: webRequest.Headers[name] = value; break;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            if (request.PostData != null && request.PostData.Elements.Count > 0)
            {
                byte[] body = request.PostData.Elements
                    .Where(e => e.Type == PostDataElementType.Bytes && e.Bytes != null)
                    .SelectMany(e => e.Bytes)
                    .ToArray();
                using (Stream stream = webRequest.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            try
            {
                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    return ReadResponse(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                using (errorResponse)
                {
                    return ReadResponse(errorResponse);
                }
            }
            catch (WebException ex)
            {
                switch (ex.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        return ResourceResult.Error(CefErrorCode.NameNotResolved, "ERR_NAME_NOT_RESOLVED");
                    case WebExceptionStatus.ConnectFailure:
                        return ResourceResult.Error(CefErrorCode.ConnectionRefused, "ERR_CONNECTION_REFUSED");
                    default:
                        return ResourceResult.Error(CefErrorCode.Failed, ex.Message);
                }
            }
        }

        private static ResourceResult ReadResponse(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (var copy = new MemoryStream())
            {
                stream?.CopyTo(copy);
                string mimeType = (response.ContentType ?? string.Empty).Split(';')[0].Trim();
                return new ResourceResult((int)response.StatusCode, mimeType, response.CharacterSet, copy.ToArray(), response.Headers);
            }
        }
    }
}
