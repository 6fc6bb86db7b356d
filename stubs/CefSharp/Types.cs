// A stand-in for the CefSharp browser engine (not served), written from the secure client's callers:
// event arguments, download item, script results, settings and the global Cef entry points.
using System;
using System.Collections.Generic;
using System.Net;

namespace CefSharp
{
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }
        public bool CanGoBack { get; }
        public bool CanGoForward { get; }
        public bool IsLoading { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IBrowser browser, IFrame frame, string url)
        {
            Browser = browser;
            Frame = frame;
            Url = url;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, string url, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; }
        public string Address { get; }
    }

    public class DownloadItem
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string OriginalUrl { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public string MimeType { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class JavascriptException
    {
        public string Message { get; set; }
    }

    public sealed class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public class BrowserSettings : IBrowserSettings
    {
        public BrowserSettings(bool autoDispose = false)
        {
            AutoDispose = autoDispose;
        }

        public bool AutoDispose { get; }

        public string DefaultEncoding { get; set; }
    }

    public class CefSettings
    {
        public CefSettings()
        {
            CefCommandLineArgs = new Dictionary<string, string>();
        }

        public IDictionary<string, string> CefCommandLineArgs { get; }
        public string BrowserSubprocessPath { get; set; }
        public bool IgnoreCertificateErrors { get; set; }
        public string UserDataPath { get; set; }
        public string CachePath { get; set; }
    }

    public static class CefSharpSettings
    {
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    /// <summary>
    /// The engine's global state. There is no browser process: Initialize keeps the settings,
    /// the cookie manager is the cookie jar the stand-in control sends its own web requests with.
    /// </summary>
    public static class Cef
    {
        private static readonly CookieManager GlobalCookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        public static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef can only be initialized once per process.");
            }

            Settings = settings ?? new CefSettings();
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static void EnableHighDPISupport()
        {
        }

        public static void EnableWaitForBrowsersToClose()
        {
        }

        public static void WaitForBrowsersToClose()
        {
        }

        /// <summary>The cross-origin entries asked for; the stand-in enforces no origin rules.</summary>
        public static IList<string> CrossOriginWhitelist { get; } = new List<string>();

        public static bool AddCrossOriginWhitelistEntry(string sourceOrigin, string targetProtocol, string targetDomain, bool allowTargetSubdomains)
        {
            lock (CrossOriginWhitelist)
            {
                CrossOriginWhitelist.Add(sourceOrigin + " -> " + targetProtocol + "://" + targetDomain + (allowTargetSubdomains ? " (and subdomains)" : string.Empty));
            }

            return true;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return GlobalCookieManager;
        }

        internal static CookieContainer Cookies => GlobalCookieManager.Container;
    }

    internal sealed class CookieManager : ICookieManager
    {
        public CookieContainer Container { get; private set; } = new CookieContainer();

        public bool DeleteCookies(string url = null, string name = null)
        {
            if (string.IsNullOrEmpty(url) && string.IsNullOrEmpty(name))
            {
                Container = new CookieContainer();
                return true;
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }

            foreach (System.Net.Cookie cookie in Container.GetCookies(uri))
            {
                if (string.IsNullOrEmpty(name) || cookie.Name == name)
                {
                    cookie.Expired = true;
                }
            }

            return true;
        }
    }
}
