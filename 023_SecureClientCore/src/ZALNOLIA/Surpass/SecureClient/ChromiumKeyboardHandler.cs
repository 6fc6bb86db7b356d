using System;
using System.Globalization;

using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Handles zoom shortcuts: Ctrl with plus, minus or zero steps, resets and clamps the browser
    /// zoom, then tells the page the matching scale factor.
    /// </summary>
    public class ChromiumKeyboardHandler : IKeyboardHandler
    {
        public const double MaxZoom = 10;
        public const double MinZoom = -7.5;
        public const double ZoomDelta = 0.3;

        /// <summary>
        /// Windows virtual-key codes: 187 and 189 are the main-keyboard plus and minus keys, 48 is
        /// the 0 key, and 107, 109 and 96 are numpad add, subtract and 0.
        /// </summary>
        public const int PlusKeyCode = 187;
        public const int MinusKeyCode = 189;
        public const int ZeroKeyCode = 48;
        public const int PlusKeyCodeNumPad = 107;
        public const int MinusKeyCodeNumPad = 109;
        public const int ZeroKeyCodeNumPad = 96;

        /// <param name="chromiumWebBrowser"></param>
        /// <param name="browser"></param>
        /// <param name="type"></param>
        /// <param name="windowsKeyCode"></param>
        /// <param name="nativeKeyCode"></param>
        /// <param name="modifiers"></param>
        /// <param name="isSystemKey"></param>
        /// <param name="isKeyboardShortcut">Set to true in order to handle the keyboard shortcut in the event handler
        /// (OnKeyEvent). Be aware that modifications may be needed on the application side
        /// to properly handle these key events.</param>
        /// <returns>Return true to prevent the keyboard event from being sent to the renderer.</returns>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode,
            int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Returning false lets every key reach the renderer, and isKeyboardShortcut is left
            // unchanged.
            return false;
        }

        /// <summary>
        /// Using as a shortcut handler here
        /// </summary>
        /// <param name="chromiumWebBrowser"></param>
        /// <param name="browser"></param>
        /// <param name="type"></param>
        /// <param name="windowsKeyCode"></param>
        /// <param name="nativeKeyCode"></param>
        /// <param name="modifiers"></param>
        /// <param name="isSystemKey"></param>
        /// <returns>True if the key event was handled</returns>
        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode,
            int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            if ((modifiers & CefEventFlags.ControlDown) == CefEventFlags.ControlDown)
            {
                // Acting only on KeyUp gives one zoom step per release, not one per repeated
                // key-down while the key is held.
                if (type == KeyType.KeyUp)
                {
                    var handled = false;
                    var zoomDelta = 0.0;

                    switch (windowsKeyCode)
                    {
                        case PlusKeyCode:
                        case PlusKeyCodeNumPad:
                            zoomDelta = ZoomDelta;
                            handled = true;
                            break;
                        case MinusKeyCode:
                        case MinusKeyCodeNumPad:
                            zoomDelta = -ZoomDelta;
                            handled = true;
                            break;
                        case ZeroKeyCode:
                        case ZeroKeyCodeNumPad:
                            SetBrowserZoom(chromiumWebBrowser, 0.0);
                            handled = true;
                            break;
                    }

                    if (handled)
                    {
                        // For the zero keys zoomDelta is 0, so the level just reset is read back
                        // and set again, and SetBrowserZoom runs twice.
                        var newZoom = GetBrowserZoom(chromiumWebBrowser) + zoomDelta;

                        // Clamp to the allowed range, e.g. at 9.9 a plus press gives 10.2, which
                        // becomes MaxZoom 10.
                        if (newZoom < MinZoom)
                        {
                            newZoom = MinZoom;
                        }
                        else if (newZoom > MaxZoom)
                        {
                            newZoom = MaxZoom;
                        }

                        SetBrowserZoom(chromiumWebBrowser, newZoom);
                    }
                }

                //Like with browser side key handling
                //we don't want the type of KeyType.Char
                return false;
            }

            return false;
        }

        /// <summary>
        /// Blocks the calling thread on .Result until the browser returns the level.
        /// </summary>
        public virtual double GetBrowserZoom(IWebBrowser chromiumWebBrowser)
        {
            //Force the call to be done synchronously
            return chromiumWebBrowser.GetZoomLevelAsync().Result;
        }

        public virtual void SetBrowserZoom(IWebBrowser chromiumWebBrowser, double zoom)
        {
            //Anytime zoom is set it is different to the current value
            chromiumWebBrowser.SetZoomLevel(zoom);

            SendHtmlSourceMaterialZoomMessage(chromiumWebBrowser, zoom);
        }

        /// <summary>
        /// Each 0.3 of zoom level is one 1.2x step: level 0 gives 1, 0.6 gives 1.44 and -0.3 gives
        /// about 0.833, so one ZoomDelta press is one step.
        /// </summary>
        static double ZoomLevelToScaleFactor(double zoomLevel) => Math.Pow(1.2, zoomLevel / 0.3);

        public static void SendHtmlSourceMaterialZoomMessage(IWebBrowser browser, double zoomLevel)
        {
            // With no browser nothing is sent.
            if (browser == null)
            {
                return;
            }

            try
            {
                var scaleFactor = ZoomLevelToScaleFactor(zoomLevel);

                // InvariantCulture keeps the decimal point as '.', so the JavaScript literal stays
                // valid on any locale, e.g. 1.44 rather than 1,44.
                var jsCode =
                    @"window.postMessage({""type"": ""response"", ""action"": ""setSourceMaterialZoomLevel"", ""params"": {""scaleFactor"": "
                                  + scaleFactor.ToString(CultureInfo.InvariantCulture) + @"}});";

                //Apparently this is the unsupported way of doing this as `GetMainFrame` is not supposed to be used from multiple threads
                //http://stackoverflow.com/questions/33584954/chromewebbrowser-getmainframe-sometimes-fails-to-return-at-runtime-and-after-log
                var frame = browser.GetMainFrame();
                {
                    // Frame can be null if accessed to soon/called from wrong thread for example
                    if (frame == null)
                    {
                        return;
                    }

                    // Queued on the page without waiting, so exceptions thrown by the script do
                    // not reach the catch below.
                    frame.ExecuteJavaScriptAsync(jsCode, "null", 1);
                }
            }
            catch (Exception)
            {
                //ignore frame disposed exceptions and etc
                //which can occure when webpage is unloaded or re-loaded
            }
        }
    }
}
