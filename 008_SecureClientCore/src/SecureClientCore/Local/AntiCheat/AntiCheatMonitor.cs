/*
 * Each pass, the monitor enumerates windows through the helper's callback and sorts every handle
 * into a persistent safe dictionary or a per-pass kill list. It then hands the kill list to the
 * killer. Handles judged safe are cached by handle and skipped in all later passes. Unsafe windows
 * are re-examined every pass.
 */
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatMonitor : IAntiCheatMonitor
    {
        private readonly IAntiCheatKiller _antiCheatKiller;
        private readonly IHelperMethods _helperMethods;
        /// <summary>
        /// Read once per instance. Windows owned by this same process are classed safe.
        /// </summary>
        private readonly int _currentProcessId = Process.GetCurrentProcess().Id;

        public AntiCheatMonitor(IHelperMethods helperMethods, IAntiCheatKiller cheatKiller)
        {
            KillOpenedWindowsList = new List<COpenedWindowDetails>();
            _helperMethods = helperMethods;
            _antiCheatKiller = cheatKiller;
            SafeOpenedWindowsList = new Dictionary<IntPtr, COpenedWindowDetails>();
        }

        public List<COpenedWindowDetails> KillOpenedWindowsList { get; private set; }
        /// <summary>
        /// Never cleared, so it grows with each distinct handle judged safe. A handle number seen
        /// again later keeps the safe status it got the first time.
        /// </summary>
        private Dictionary<IntPtr, COpenedWindowDetails> SafeOpenedWindowsList { get; set; }

        public void MonitorAllOpenedWindows()
        {
            try
            {
                // Cleared first so that windows queued in an earlier pass are not handed to the
                // killer again unless this pass queues them anew.
                KillOpenedWindowsList.Clear();
                // The callback runs AddOpenedWindowToList for each handle, which fills
                // KillOpenedWindowsList before the kill call below.
                _helperMethods.GetAllWindowHandlers(MonitorAllOpenedWindowsCallback);
                _antiCheatKiller.KillChildWindowsOfSoundSettings(KillOpenedWindowsList);
            }
            catch (CCoreException ex)
            {
                Logger.GetInstance()
                    .LogException(ex, nameof(AntiCheatMonitor), "Error Monitoring All Opened Windows", 197);
                //ignored
            }
        }

        /// <summary>
        /// Each check below can only set isSafe, so a window is queued for killing only when no
        /// check marks it safe. Trace: a conhost.exe-owned window of another process, titled
        /// "Windows Task Manager", with non-negative right and bottom edges, stays unsafe and is
        /// queued. The same window titled "Notepad" is marked safe at the Task Manager check.
        /// </summary>
        public void AddOpenedWindowToList(IntPtr handle)
        {
            if (FindInSafeOpenedWindowsList(handle))
            {
                return;
            }

            bool isSafe = false;

            int processId = _helperMethods.GetWindowThreadProcessId(handle);

            if (_currentProcessId == processId)
            {
                isSafe = true;
            }

            string window_text = _helperMethods.GetWindowText(handle);

            // Null text is turned into empty text so the Contains and ToLower calls below never
            // see null; the window then counts as safe.
            if (window_text == null)
            {
                window_text = string.Empty;
            }

            if (string.IsNullOrEmpty(window_text))
            {
                isSafe = true;
            }


            RECT rect = _helperMethods.GetWindowRect(handle);

            // A negative right or bottom edge means the window lies wholly left of or above the
            // origin, e.g. a rect ending at Right = -10.
            if (rect.Right < 0 || rect.Bottom < 0)
            {
                isSafe = true;
            }

            string processName;
            try
            {
                // A lookup failure of any exception type is logged and yields an empty name, which
                // makes the window safe.
                processName = _helperMethods.GetProcessNameById(processId);
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, nameof(AntiCheatMonitor), nameof(_helperMethods.GetProcessNameById), 174);
                processName = string.Empty;
            }

            // The name is lowercased first, so "ConHost.exe" also matches. Any other process name
            // makes the window safe.
            if (string.IsNullOrEmpty(processName) || processName.ToLower() != "conhost.exe")
                isSafe = true;

            string window_class_name = _helperMethods.GetWindowClassName(handle);

            // Matching uses the text before it is lowercased, so "steam api window" must match
            // exactly and "Task Manager" is case-sensitive.
            if (!isSafe && window_text != "steam api window")
            {
                if (!window_text.Contains("Task Manager"))
                {
                    isSafe = true;
                }
            }

            var openedWindowDetail =
                new COpenedWindowDetails
                {
                    WindowHandler = handle,
                    WindowText = window_text.ToLower(),
                    WindowClassName = window_class_name,
                    WindowProcessId = processId,
                    WindowProcessName = processName
                };

            if (isSafe)
            {
                // The early return at the top guarantees the handle is not yet a key, so Add does
                // not hit a duplicate.
                SafeOpenedWindowsList.Add(openedWindowDetail.WindowHandler, openedWindowDetail);
            }
            else
            {
                KillOpenedWindowsList.Add(openedWindowDetail);
            }
        }

        private bool FindInSafeOpenedWindowsList(IntPtr handle)
        {
            return SafeOpenedWindowsList.ContainsKey(handle);
        }

        private bool MonitorAllOpenedWindowsCallback(int hwnd, int lParam)
        {
            // The int handle is converted to IntPtr. The callback always returns true, so it never
            // signals a stop.
            IntPtr handle = (IntPtr)hwnd;
            AddOpenedWindowToList(handle);

            return true;
        }
    }
}
