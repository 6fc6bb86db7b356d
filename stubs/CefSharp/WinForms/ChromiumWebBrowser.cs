// A stand-in for the CefSharp WinForms browser control (not served), written from the secure client's
// callers. It keeps the address and the handlers, starts its browser when its window is made (raising
// IsBrowserInitializedChanged and loading the address), raises the load events, and shows the loaded
// page as text (title, address and the page's visible text). Loading is done by StandInBrowser
// (Browser.cs) through the client's own handlers. Key presses go to the KeyboardHandler.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private static readonly Regex HiddenPattern = new Regex(@"<(script|style|head|title)\b[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BreakPattern = new Regex(@"<\s*(br|/p|/div|/li|/tr|/h[1-6]|/table|/ul|/ol|hr)\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex TagPattern = new Regex(@"<[^>]*>", RegexOptions.Singleline);
        private static readonly Regex BlankLinesPattern = new Regex(@"[ \t]*(\r?\n[ \t]*){2,}");

        private readonly TextBox _view;
        private readonly Font _baseFont;
        private readonly Thread _uiThread = Thread.CurrentThread;
        private readonly List<Action> _pendingUiActions = new List<Action>();
        private StandInBrowser _browser;
        private string _pendingUrl;
        private string _pendingHtml;
        private bool _hasPending;

        public ChromiumWebBrowser(string address = "")
        {
            Address = address;
            JavascriptObjectRepository = new JavascriptObjectRepository();
            if (!string.IsNullOrEmpty(address))
            {
                _pendingUrl = address;
                _hasPending = true;
            }

            _baseFont = new Font(FontFamily.GenericSansSerif, 10f);
            _view = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None,
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                Font = _baseFont,
                TabStop = false
            };
            _view.KeyDown += (sender, e) => e.Handled = SendKey(KeyType.RawKeyDown, e);
            _view.KeyUp += (sender, e) => e.Handled = SendKey(KeyType.KeyUp, e);
            Controls.Add(_view);
            // Mono's TextBox sets itself back to one line's height when its window is made: dock it again
            _view.SizeChanged += (sender, e) => { if (_view.Height < Height) PerformLayout(); };
        }

        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        public string Address { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        public bool IsLoading => _browser != null && _browser.IsLoading;
        public bool CanGoBack => _browser != null && _browser.CanGoBack;
        public bool CanGoForward => _browser != null && _browser.CanGoForward;

        public IBrowserSettings BrowserSettings { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IResourceRequestHandlerFactory ResourceRequestHandlerFactory { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; }

        public void Load(string url)
        {
            LoadDocument(url, null);
        }

        public IBrowser GetBrowser()
        {
            return _browser;
        }

        /// <summary>Loads a URL, or page text under a URL; kept until the browser is made.</summary>
        internal void LoadDocument(string url, string html)
        {
            if (_browser == null)
            {
                _pendingUrl = url;
                _pendingHtml = html;
                _hasPending = true;
                if (url != null)
                {
                    Address = url;
                }

                return;
            }

            _browser.LoadDocument(url, html);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RunPendingUiActions();

            if (_browser != null)
            {
                return;
            }

            _browser = new StandInBrowser(this);
            IsBrowserInitialized = true;
            LifeSpanHandler?.OnAfterCreated(this, _browser);
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);

            if (_hasPending)
            {
                _hasPending = false;
                _browser.LoadDocument(_pendingUrl, _pendingHtml);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _browser != null)
            {
                _browser.CloseBrowser(true);
            }

            base.Dispose(disposing);
        }

        internal void OnAddressChanged(AddressChangedEventArgs args)
        {
            Address = args.Address;
            AddressChanged?.Invoke(this, args);
        }

        internal void OnLoadingStateChanged(LoadingStateChangedEventArgs args)
        {
            LoadHandler?.OnLoadingStateChange(this, args);
            LoadingStateChanged?.Invoke(this, args);
        }

        internal void OnFrameLoadStart(FrameLoadStartEventArgs args)
        {
            LoadHandler?.OnFrameLoadStart(this, args);
            FrameLoadStart?.Invoke(this, args);
        }

        internal void OnFrameLoadEnd(FrameLoadEndEventArgs args)
        {
            LoadHandler?.OnFrameLoadEnd(this, args);
            FrameLoadEnd?.Invoke(this, args);
        }

        internal void OnLoadError(LoadErrorEventArgs args)
        {
            LoadHandler?.OnLoadError(this, args);
            LoadError?.Invoke(this, args);
            ShowText(args.FailedUrl + Environment.NewLine + Environment.NewLine + args.ErrorText + " (" + (int)args.ErrorCode + ")");
        }

        internal void OnTitleChanged(TitleChangedEventArgs args)
        {
            TitleChanged?.Invoke(this, args);
        }

        internal void ShowDocument(string url, string title, string html)
        {
            string text = html ?? string.Empty;
            text = HiddenPattern.Replace(text, string.Empty);
            text = BreakPattern.Replace(text, Environment.NewLine);
            text = WebUtility.HtmlDecode(TagPattern.Replace(text, " "));
            text = BlankLinesPattern.Replace(text, Environment.NewLine + Environment.NewLine).Trim();

            ShowText(title + Environment.NewLine + url + Environment.NewLine + new string('-', 40) + Environment.NewLine + text);
        }

        internal void ApplyZoom(double zoomLevel)
        {
            float scale = (float)Math.Pow(1.2, zoomLevel);
            RunOnUi(() => _view.Font = new Font(_baseFont.FontFamily, Math.Max(4f, _baseFont.Size * scale)));
        }

        internal void FocusView()
        {
            RunOnUi(() => _view.Focus());
        }

        private void ShowText(string text)
        {
            RunOnUi(() => _view.Text = text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine));
        }

        private void RunOnUi(Action action)
        {
            if (IsDisposed || Disposing)
            {
                return;
            }

            // The control is made on the UI thread; the page loads on others. Without a window handle (not made
            // yet, or being made again) there is nothing to invoke on: the action waits for the handle.
            if (Thread.CurrentThread == _uiThread)
            {
                action();
            }
            else if (IsHandleCreated)
            {
                BeginInvoke(action);
            }
            else
            {
                lock (_pendingUiActions)
                {
                    _pendingUiActions.Add(action);
                }
            }
        }

        private void RunPendingUiActions()
        {
            Action[] actions;
            lock (_pendingUiActions)
            {
                actions = _pendingUiActions.ToArray();
                _pendingUiActions.Clear();
            }

            foreach (Action action in actions)
            {
                action();
            }
        }

        private bool SendKey(KeyType type, KeyEventArgs e)
        {
            IKeyboardHandler handler = KeyboardHandler;
            if (handler == null || _browser == null)
            {
                return false;
            }

            CefEventFlags modifiers = CefEventFlags.None;
            if (e.Control) modifiers |= CefEventFlags.ControlDown;
            if (e.Shift) modifiers |= CefEventFlags.ShiftDown;
            if (e.Alt) modifiers |= CefEventFlags.AltDown;

            bool isKeyboardShortcut = false;
            if (handler.OnPreKeyEvent(this, _browser, type, e.KeyValue, e.KeyValue, modifiers, false, ref isKeyboardShortcut))
            {
                return true;
            }

            return handler.OnKeyEvent(this, _browser, type, e.KeyValue, e.KeyValue, modifiers, false);
        }
    }
}
