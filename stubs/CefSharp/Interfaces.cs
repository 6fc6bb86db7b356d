// A stand-in for the CefSharp browser engine (not served), written from the secure client's callers:
// the browser, frame, request and callback interfaces. The working parts are in
// WinForms/ChromiumWebBrowser.cs (the control) and Browser.cs (its browser, host and frame).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        event EventHandler<LoadErrorEventArgs> LoadError;

        string Address { get; }
        bool IsBrowserInitialized { get; }
        bool IsLoading { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }

        IRequestHandler RequestHandler { get; set; }
        IResourceRequestHandlerFactory ResourceRequestHandlerFactory { get; set; }
        ILoadHandler LoadHandler { get; set; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        IKeyboardHandler KeyboardHandler { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        IDownloadHandler DownloadHandler { get; set; }
        IDragHandler DragHandler { get; set; }
        IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        int Identifier { get; }
        bool IsPopup { get; }
        bool IsLoading { get; }
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        IFrame MainFrame { get; }

        IBrowserHost GetHost();
        void GoBack();
        void GoForward();
        void Reload(bool ignoreCache = false);
        void StopLoad();
        void CloseBrowser(bool forceClose);
        List<long> GetFrameIdentifiers();
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }

        double GetZoomLevel();
        Task<double> GetZoomLevelAsync();
        void SetZoomLevel(double zoomLevel);
        void SetFocus(bool focus);
        void ShowDevTools();
        void CloseDevTools();
        void CloseBrowser(bool forceClose);
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
        object GetPreference(string name);
    }

    public interface IFrame
    {
        long Identifier { get; }
        bool IsMain { get; }
        bool IsValid { get; }
        string Name { get; }
        string Url { get; }
        IBrowser Browser { get; }

        void LoadUrl(string url);
        void LoadHtml(string html);
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IRequest
    {
        ulong Identifier { get; }
        string Url { get; set; }
        string Method { get; set; }
        string ReferrerUrl { get; }
        NameValueCollection Headers { get; set; }
        IPostData PostData { get; set; }

        string GetCharSet();
    }

    public interface IPostData
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        PostDataElementType Type { get; }
        byte[] Bytes { get; set; }
        string File { get; set; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusText { get; set; }
        string MimeType { get; set; }
        string Charset { get; set; }
        NameValueCollection Headers { get; set; }
    }

    public interface ICallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue();
        void Cancel();
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(bool allow);
        void Cancel();
    }

    public interface IAuthCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string username, string password);
        void Cancel();
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Cancel();
        void Pause();
        void Resume();
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        void Continue(CefMenuCommand commandId, CefEventFlags eventFlags);
        void Cancel();
    }

    public interface ISelectClientCertificateCallback : IDisposable
    {
        void Select(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate);
    }

    public interface IMenuModel
    {
        int Count { get; }

        bool Clear();
        bool Remove(CefMenuCommand commandId);
        CefMenuCommand GetCommandIdAt(int index);
    }

    public interface IContextMenuParams
    {
        int XCoord { get; }
        int YCoord { get; }
        string LinkUrl { get; }
        string SelectionText { get; }
    }

    public interface IResponseFilter : IDisposable
    {
    }

    public interface ISslInfo
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IWindowInfo
    {
    }

    public interface IDomNode
    {
    }

    public interface IDragData
    {
        string LinkUrl { get; }
        bool IsFile { get; }
        IList<string> FileNames { get; }
    }

    public interface IBrowserSettings
    {
        string DefaultEncoding { get; set; }
    }

    public interface IBrowserProcessHandler : IDisposable
    {
    }

    public interface ICookieManager
    {
        bool DeleteCookies(string url = null, string name = null);
    }

    public interface IJavascriptObjectRepository
    {
        bool HasBoundObjects { get; }

        void Register(string name, object objectToBind, bool isAsync = false);
        bool IsBound(string name);
    }
}
