// A stand-in for the CefSharp browser engine (not served): the frame, host, request context and the
// callbacks the stand-in browser hands to the client's handlers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CefSharp.WinForms;

namespace CefSharp
{
    internal sealed class StandInFrame : IFrame
    {
        private readonly StandInBrowser _browser;

        public StandInFrame(StandInBrowser browser, JavascriptObjectRepository repository)
        {
            _browser = browser;
        }

        public long Identifier => 1;
        public bool IsMain => true;
        public bool IsValid => !_browser.IsClosed;
        public string Name => string.Empty;
        public string Url { get; internal set; }
        public IBrowser Browser => _browser;

        internal string Document { get; set; }

        internal List<KeyValuePair<string, int>> Resources { get; set; } = new List<KeyValuePair<string, int>>();

        public void LoadUrl(string url)
        {
            _browser.LoadDocument(url, null);
        }

        public void LoadHtml(string html)
        {
            _browser.LoadDocument(null, html);
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            _browser.Evaluate(code);
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
        {
            return _browser.Evaluate(script);
        }
    }

    internal sealed class StandInBrowserHost : IBrowserHost
    {
        private readonly StandInBrowser _browser;
        private readonly ChromiumWebBrowser _control;
        private double _zoomLevel;

        public StandInBrowserHost(StandInBrowser browser, ChromiumWebBrowser control)
        {
            _browser = browser;
            _control = control;
        }

        public IRequestContext RequestContext { get; } = new StandInRequestContext();

        public double GetZoomLevel() => _zoomLevel;

        public Task<double> GetZoomLevelAsync() => Task.FromResult(_zoomLevel);

        public void SetZoomLevel(double zoomLevel)
        {
            _zoomLevel = zoomLevel;
            _control.ApplyZoom(zoomLevel);
        }

        public void SetFocus(bool focus)
        {
            if (focus)
            {
                _control.FocusView();
            }
        }

        /// <summary>The stand-in has no developer tools window.</summary>
        public void ShowDevTools()
        {
        }

        public void CloseDevTools()
        {
        }

        public void CloseBrowser(bool forceClose)
        {
            _browser.CloseBrowser(forceClose);
        }
    }

    internal sealed class StandInRequestContext : IRequestContext
    {
        private readonly ConcurrentDictionary<string, object> _preferences = new ConcurrentDictionary<string, object>();

        public bool SetPreference(string name, object value, out string error)
        {
            if (string.IsNullOrEmpty(name))
            {
                error = "Preference name is empty.";
                return false;
            }

            _preferences[name] = value;
            error = null;
            return true;
        }

        public object GetPreference(string name)
        {
            return name != null && _preferences.TryGetValue(name, out object value) ? value : null;
        }
    }

    /// <summary>Completes once: Continue, Cancel, or Dispose without either (which cancels).</summary>
    internal abstract class StandInCallbackBase : IDisposable
    {
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim(false);

        public bool IsDisposed { get; private set; }

        public bool Cancelled { get; private set; }

        public bool Wait(TimeSpan timeout) => _done.Wait(timeout);

        protected void Complete(bool cancelled)
        {
            if (_done.IsSet)
            {
                return;
            }

            Cancelled = cancelled;
            _done.Set();
        }

        public void Dispose()
        {
            Complete(true);
            IsDisposed = true;
        }
    }

    internal sealed class StandInCallback : StandInCallbackBase, ICallback
    {
        public void Continue() => Complete(false);

        public void Cancel() => Complete(true);
    }

    internal sealed class StandInRequestCallback : StandInCallbackBase, IRequestCallback
    {
        public bool Allowed => !Cancelled;

        public void Continue(bool allow) => Complete(!allow);

        public void Cancel() => Complete(true);
    }

    internal sealed class StandInBeforeDownloadCallback : StandInCallbackBase, IBeforeDownloadCallback
    {
        public string DownloadPath { get; private set; }

        public void Continue(string downloadPath, bool showDialog)
        {
            DownloadPath = downloadPath;
            Complete(false);
        }
    }

    internal sealed class StandInDownloadItemCallback : StandInCallbackBase, IDownloadItemCallback
    {
        public void Cancel() => Complete(true);

        public void Pause()
        {
        }

        public void Resume()
        {
        }
    }
}
