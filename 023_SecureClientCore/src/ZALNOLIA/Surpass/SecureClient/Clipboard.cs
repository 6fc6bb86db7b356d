/*
 * Empties the Windows clipboard, logging failures instead of throwing them. ClearClipboard runs
 * ClearClipboardText on a dedicated STA thread and waits for it. ClearClipboardText replaces the
 * clipboard content with an empty string through the retry loop in SetEmptyClipboardText. When
 * that still fails, it logs the error and then the title of the window holding the clipboard open,
 * read through user32 calls.
 */
using System;
using System.Linq;
using System.Text;

namespace ZALNOLIA.Surpass.SecureClient
{
    public static class Clipboard
    {

        private static readonly global::SecureClient.Common.ILogger logger = SecureClientCore.Logging.Logger.GetInstance();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetOpenClipboardWindow();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowText(int hWnd, System.Text.StringBuilder lpString, int nMaxCount);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowTextLength(int hWnd);
        /// <summary>
        /// Returns "Unknown" when no window has the clipboard open, otherwise that window's title;
        /// the buffer is sized to the reported title length plus one for the terminating null.
        /// </summary>
        private static string GetOpenClipboardWindowText()
        {
            var hwnd = GetOpenClipboardWindow();
            if (hwnd == IntPtr.Zero)
                return "Unknown";
            var hwndVal = hwnd.ToInt32();
            var textLength = GetWindowTextLength(hwndVal);
            var text = new System.Text.StringBuilder(textLength + 1);
            GetWindowText(hwndVal, text, text.Capacity);
            return text.ToString();
        }

        public static void ClearClipboard()
        {
            try
            {
                // Windows Forms clipboard calls need a single-threaded apartment, so the work runs
                // on a new STA thread, and Join blocks the caller until it finishes.
                var thread = new System.Threading.Thread(() =>
                {
                    // Exceptions are caught inside the thread because an unhandled one on a worker
                    // thread would end the process rather than reach the outer catch.
                    try
                    {
                        ClearClipboardText();
                    }
                    catch (System.Runtime.InteropServices.ExternalException ee)
                    {
                        logger.LogError(ee.ToString());
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex.ToString());
                    }
                });
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            catch (Exception e)
            {
                logger.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Sets the clipboard content to an empty string.
        /// Retries 10 times if it's too busy; failures are logged
        /// </summary>
        public static void ClearClipboardText()
        {
            try
            {
                SetEmptyClipboardText(() =>
                {
                    System.Windows.Forms.Clipboard.SetText(string.Empty);
                });
            }
            catch (System.Runtime.InteropServices.ExternalException ee)
            {
                logger.LogError(ee.ToString());
                try
                {
                    // The open-clipboard window is queried twice here, so the logged title comes
                    // from the second query; an empty title is logged as "Unknown", and a failure
                    // to read it is itself only logged.
                    logger.LogEvent(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Failed to clear clipboard - try manually eg Win+V {0}",
                        string.IsNullOrEmpty(GetOpenClipboardWindowText()) ? "Unknown" : GetOpenClipboardWindowText()));
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e.ToString());
                try
                {
                    logger.LogEvent(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Failed to clear clipboard - try manually eg Win+V {0}",
                        string.IsNullOrEmpty(GetOpenClipboardWindowText()) ? "Unknown" : GetOpenClipboardWindowText()));
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }
        }

        private static void SetEmptyClipboardText(Action setClipboardText)
        {
            // i counts the remaining attempts and drops by one on each failure. Ten failures in a
            // row take it from 10 to 0 and rethrow the last exception, which makes ten calls with
            // nine 5 ms pauses between them. Any success leaves the loop at once.
            for (var i = 10; ; )
            {
                try
                {
                    setClipboardText();
                    break;
                }
                catch (Exception ex)
                {
                    if (--i == 0)
                    {
                        logger.LogError(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Failed to clear clipboard after {0} tries {1}", i, ex.ToString()));
                        throw;
                    }

                    System.Threading.Thread.Sleep(5);
                }
            }
        }
    }
}
