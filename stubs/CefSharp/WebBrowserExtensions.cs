// A stand-in for the CefSharp browser engine (not served): the extension methods the secure client
// calls on a browser and its frames. Each hands on to the stand-in browser (Browser.cs).
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        public static void LoadHtml(this IWebBrowser browser, string html, string url)
        {
            LoadDocument(browser, url, html);
        }

        public static void LoadHtml(this IWebBrowser browser, string html, bool base64Encode = false)
        {
            string url = base64Encode
                ? "data:text/html;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html ?? string.Empty))
                : "data:text/html," + Uri.EscapeDataString(html ?? string.Empty);
            LoadDocument(browser, url, html);
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            GetMainFrame(browser)?.ExecuteJavaScriptAsync(script);
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            ExecuteScriptAsync(browser, GetScriptForJavascriptMethodWithArgs(methodName, args));
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null)
        {
            IFrame frame = GetMainFrame(browser);
            if (frame == null)
            {
                throw new InvalidOperationException("Browser is not yet initialized.");
            }

            return frame.EvaluateScriptAsync(script, timeout: timeout);
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            return EvaluateScriptAsync(browser, GetScriptForJavascriptMethodWithArgs(methodName, args), (TimeSpan?)null);
        }

        public static IBrowserHost GetBrowserHost(this IWebBrowser browser)
        {
            return browser?.GetBrowser()?.GetHost();
        }

        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser?.GetBrowser()?.MainFrame;
        }

        public static void ShowDevTools(this IWebBrowser browser)
        {
            GetBrowserHost(browser)?.ShowDevTools();
        }

        public static void Back(this IWebBrowser browser)
        {
            browser?.GetBrowser()?.GoBack();
        }

        public static void Forward(this IWebBrowser browser)
        {
            browser?.GetBrowser()?.GoForward();
        }

        public static void Reload(this IWebBrowser browser, bool ignoreCache = false)
        {
            browser?.GetBrowser()?.Reload(ignoreCache);
        }

        public static void Stop(this IWebBrowser browser)
        {
            browser?.GetBrowser()?.StopLoad();
        }

        public static Task<double> GetZoomLevelAsync(this IWebBrowser browser)
        {
            IBrowserHost host = GetBrowserHost(browser);
            return host == null ? Task.FromResult(0.0) : host.GetZoomLevelAsync();
        }

        public static void SetZoomLevel(this IWebBrowser browser, double zoomLevel)
        {
            GetBrowserHost(browser)?.SetZoomLevel(zoomLevel);
        }

        /// <summary>
        /// Writes methodName(arg1, arg2, ...) with each argument as a JavaScript (JSON) value.
        /// </summary>
        public static string GetScriptForJavascriptMethodWithArgs(string methodName, object[] args)
        {
            string arguments = args == null
                ? string.Empty
                : string.Join(", ", args.Select(a => JsonConvert.SerializeObject(a)));
            return methodName + "(" + arguments + ");";
        }

        private static void LoadDocument(IWebBrowser browser, string url, string html)
        {
            if (browser is WinForms.ChromiumWebBrowser control)
            {
                control.LoadDocument(url, html);
            }
            else if (browser?.GetBrowser() is StandInBrowser standInBrowser)
            {
                standInBrowser.LoadDocument(url, html);
            }
            else
            {
                throw new InvalidOperationException("Browser is not yet initialized.");
            }
        }
    }
}
