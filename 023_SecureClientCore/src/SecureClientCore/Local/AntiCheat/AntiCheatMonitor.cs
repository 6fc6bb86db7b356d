/*
 * Scans each window the helper enumerates, sorts it into a persistent safe set or a per-pass kill
 * list, then hands the kill list to the killer. MonitorAllOpenedWindows clears the kill list,
 * enumerates windows through the helper with a callback, and AddOpenedWindowToList classifies each
 * handle. Handles judged safe are remembered for the life of the instance and skipped on later
 * passes, while unsafe ones are evaluated again on every pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatMonitor : IAntiCheatMonitor
    {
        private readonly IAntiCheatKiller _antiCheatKiller;
        private readonly int _currentProcessId;

        private readonly IHelperMethods _helperMethods;

        public AntiCheatMonitor(IHelperMethods helperMethods, IAntiCheatKiller cheatKiller)
        {
            KillOpenedWindowsList = new List<COpenedWindowDetails>();
            SafeOpenedWindowsList = new Dictionary<IntPtr, COpenedWindowDetails>();
            _helperMethods = helperMethods;
            _antiCheatKiller = cheatKiller;
            _currentProcessId = Process.GetCurrentProcess().Id;
        }

        private Dictionary<IntPtr, COpenedWindowDetails> SafeOpenedWindowsList { get; set; }
        public List<COpenedWindowDetails> KillOpenedWindowsList { get; private set; }

        public void MonitorAllOpenedWindows()
        {
            try
            {
                // The kill list is rebuilt each pass, so a window is submitted again only if it is
                // still present.
                KillOpenedWindowsList.Clear();
                _helperMethods.GetAllWindowHandlers(GetAllWindowsCallBack);
                _antiCheatKiller.KillChildWindowsOfSoundSettings(KillOpenedWindowsList);
            }
            catch (CCoreException scEx)
            {
                Logger.GetInstance().LogException(scEx, "MonitorOpenedWindowsList", "AntiCheatMonitor", 136);
            }
        }

        public void AddOpenedWindowToList(IntPtr handle)
        {
            int threadId;
            // Safe verdicts are cached by handle, so a cached window is never checked again, even
            // if its title or owner changes later.
            if (IsWindowInSafeOpenedWindowsList(handle)) return;
            
            var isSafeWindow = false;
            threadId = _helperMethods.GetWindowThreadProcessId(handle);
            if (_currentProcessId == threadId) isSafeWindow = true;
            var windowText = _helperMethods.GetWindowText(handle);
            if (windowText == null) windowText = "";
            if (string.IsNullOrEmpty(windowText)) isSafeWindow = true;
            var rect = _helperMethods.GetWindowRect(handle);
            // Windows with no visible extent, meaning a bottom or right edge below 1, are classed
            // safe.
            if (rect.Bottom < 1 || rect.Right < 1) isSafeWindow = true;
            string processName;
            try
            {
                processName = _helperMethods.GetProcessNameById(threadId);
            }
            catch (Exception exception)
            {
                Logger.GetInstance().LogException(exception, "AddOpenedWindowToList", "AntiCheatMonitor", 341);
                processName = string.Empty;
            }

            // Only windows owned by a process named explorer, compared after ToLower, can stay
            // unsafe; a failed name lookup counts as safe.
            if (string.IsNullOrEmpty(processName) || processName.ToLower() != "explorer")
                isSafeWindow = true;

            var windowClassName = _helperMethods.GetWindowClassName(handle);
            // An unsafe explorer window stays unsafe only if its class is WorkerW or its title
            // contains "Java" (case-sensitive, checked before lowering); an explorer window titled
            // "Sound" with another class becomes safe.
            if (!isSafeWindow && windowClassName != "WorkerW")
                if (!windowText.Contains("Java"))
                    isSafeWindow = true;
            var window = new COpenedWindowDetails
            {
                WindowHandler = handle,
                WindowText = windowText.ToLower(),
                WindowClassName = windowClassName,
                WindowProcessId = threadId,
                WindowProcessName = processName
            };
            // Dictionary.Add would throw on a duplicate key, so the early return above keeps any
            // handle from being added to the safe set twice.
            if (isSafeWindow)
                SafeOpenedWindowsList.Add(window.WindowHandler, window);
            else
                KillOpenedWindowsList.Add(window);
        }

        private bool IsWindowInSafeOpenedWindowsList(IntPtr handle)
        {
            return SafeOpenedWindowsList.ContainsKey(handle);
        }

        private bool GetAllWindowsCallBack(int handle, int lParam)
        {
            // Returning true for every handle lets the enumeration continue through all windows.
            var h = (IntPtr) handle;
            AddOpenedWindowToList(h);
            return true;
        }

        private void PrintWindowDetails(IntPtr handle, string windowText, string classText, int threadId)
        {

            Console.WriteLine("Window: " + handle);
            Console.WriteLine("Text: " + windowText);
            Console.WriteLine("Class: " + classText);
            Console.WriteLine("Thread: " + threadId + "");
        }
    }
}
