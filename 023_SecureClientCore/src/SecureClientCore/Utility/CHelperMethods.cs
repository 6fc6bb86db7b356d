using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using SecureClientCore.Attachments;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using Surpass.Common.DesktopManagement;
using Surpass.Common.Windows.UnmanagedDlls;
using ZALNOLIA.Utilities.Encryption;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Window, process and file helpers for the client and its attachments (through the user32 wrapper),
    /// and the builders of the XML results handed back to the delivery page: a full return is
    /// &lt;return&gt;&lt;full errorCode="N"&gt;message&lt;/full&gt;&lt;/return&gt;, a successful result
    /// &lt;return&gt;&lt;full&gt;&lt;data&gt;message&lt;/data&gt;&lt;/full&gt;&lt;/return&gt;.
    /// </summary>
    public class CHelperMethods : IHelperMethods
    {
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        /// <summary>
        /// The client (keycode suffix) the running exam belongs to; the log file sits under it.
        /// </summary>
        public static string ClientCode { get; set; }

        public delegate void RunFunctionInAMoment_handler();

        private const int DefaultMomentInMilliseconds = 100;

        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
        private const int SW_RESTORE = 9;
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private static readonly IntPtr HWND_TOP = IntPtr.Zero;
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };
        private static readonly string[] ExcelExtensions = { ".xls", ".xlsx", ".xlsm", ".xlsb", ".csv" };
        private static readonly string[] WordExtensions = { ".doc", ".docx", ".docm", ".rtf" };
        private static readonly string[] VideoExtensions = { ".mp4", ".avi", ".wmv", ".mov", ".mkv", ".flv", ".mpg", ".mpeg", ".m4v" };

        private readonly IUser32 _user32;

        public CHelperMethods(IUnmanagedDllFactory unmanagedDllFactory)
        {
            _user32 = unmanagedDllFactory.GetUnmanagedDll<IUser32>();
        }

        #region Running later

        /// <summary>
        /// Runs the function on its own thread once the given time has passed, so the current call returns first.
        /// </summary>
        public static void RunFunctionInAMoment(RunFunctionInAMoment_handler function, int milliseconds = DefaultMomentInMilliseconds)
        {
            StartInAMoment(() => function(), milliseconds);
        }

        public static void RunFunctionInAMoment<T>(Action<T> function, T argument, int milliseconds = DefaultMomentInMilliseconds)
        {
            StartInAMoment(() => function(argument), milliseconds);
        }

        private static void StartInAMoment(Action action, int milliseconds)
        {
            var thread = new Thread(() =>
            {
                Thread.Sleep(milliseconds);
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Logger.GetInstance().LogException(exception, nameof(CHelperMethods), nameof(RunFunctionInAMoment));
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        #endregion

        #region Results

        public string BuildFullReturn(string messageToReturn, int errorCode)
        {
            return string.Format("<return><full errorCode=\"{0}\">{1}</full></return>", errorCode, messageToReturn);
        }

        public string BuildFullReturn(string messageToReturn, int errorCode, bool offline)
        {
            return string.Format("<return><full errorCode=\"{0}\" offline=\"{1}\">{2}</full></return>", errorCode,
                XmlConvert.ToString(offline), messageToReturn);
        }

        public string BuildFullResult(string messageToReturn, int errorCode, bool includeTime)
        {
            return string.Format("<result errorCode=\"{0}\"{1}><return>{2}</return></result>", errorCode,
                includeTime ? SystemTimeAttribute() : string.Empty, messageToReturn);
        }

        public string BuildExamUploadErrorReturn(string messageToReturn, int errorCode, string keycode)
        {
            return string.Format("<return><full errorCode=\"{0}\" keycode=\"{1}\">{2}</full></return>", errorCode,
                SecurityElement.Escape(keycode), messageToReturn);
        }

        public string BuildMemoryStickErrorReturn(string messageToReturn, int errorCode)
        {
            return string.Format("<return><full errorCode=\"{0}\" memoryStick=\"true\">{1}</full></return>", errorCode, messageToReturn);
        }

        public string BuildNonFatalFullReturn(string messageToReturn, int errorCode)
        {
            return string.Format("<return><full errorCode=\"{0}\" nonFatal=\"true\">{1}</full></return>", errorCode, messageToReturn);
        }

        public string BuildSuccessfulResult(string messageToReturn)
        {
            return BuildSuccessfulResult(messageToReturn, true);
        }

        public string BuildSuccessfulResult(string messageToReturn, bool addReturnNode, bool includeSystemTime = false)
        {
            var full = string.Format("<full{0}><data>{1}</data></full>", includeSystemTime ? SystemTimeAttribute() : string.Empty, messageToReturn);
            return addReturnNode ? "<return>" + full + "</return>" : full;
        }

        private static string SystemTimeAttribute()
        {
            return string.Format(" systemTime=\"{0}\"", XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
        }

        #endregion

        #region Files and folders

        public string LocalMachineData
        {
            get { return new CClientInformation().ClientInformation; }
        }

        public string GetLocalStoragePath()
        {
            var path = ConstantsFactory.GetConstants().LOCAL_FILESTORAGE_PATH ?? string.Empty;
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('\\', '/'));
            }

            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        public string GetDownloadFolderPath()
        {
            var path = ConstantsFactory.GetConstants().CHROMIUM_DOWNLOAD_PATH;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        public void ClearDownloadFolder()
        {
            var path = ConstantsFactory.GetConstants().CHROMIUM_DOWNLOAD_PATH;
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }

            foreach (var directory in Directory.GetDirectories(path))
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Deletes the candidate documents of every session of the exam (the sessions are listed in the exam's
        /// documents XML).
        /// </summary>
        public void ClearDocumentsForExam(string keycode)
        {
            IData data = DataBaseQueries.GetInstance();
            DataSet dataSet;
            var documents = new StringBuilder("<DOCUMENTS>");
            data.GetExamsXml(keycode, out dataSet);
            using (dataSet)
            using (var reader = dataSet.CreateDataReader())
            {
                while (reader.Read())
                {
                    documents.Append(reader[0]);
                }
            }

            documents.Append("</DOCUMENTS>");
            var document = new XmlDocument();
            document.LoadXml(documents.ToString());
            foreach (XmlElement element in document.SelectNodes("//DOCUMENT"))
            {
                var idNode = element.SelectSingleNode("ID");
                if (idNode != null)
                {
                    data.DeleteDocumentsByExamSessionId(idNode.InnerText);
                }
            }
        }

        public void DecryptFile(string sourceFile, string destinationFile)
        {
            var key = new EncryptionConstants(DataBaseQueries.GetInstance()).GetStandardEncryptionKey();
            new CEncryption().Decrypt(sourceFile, destinationFile, key);
        }

        public bool UnblockFile(string path)
        {
            try
            {
                return DeleteFile(path + ":Zone.Identifier");
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                return false;
            }
        }

        public bool UncFileExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                return true;
            }

            return filePath.Length >= Surpass.Common.Windows.UnmanagedDlls.Constants.MaxPath && !filePath.StartsWith(@"\\")
                   && File.Exists(@"\\?\" + filePath);
        }

        public bool SetDllDirectories()
        {
            try
            {
                return SetDllDirectory(AppDomain.CurrentDomain.BaseDirectory);
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// The program that opens the file: the external video player for a video when one is set, else the
        /// program registered for the file's extension (empty when there is none).
        /// </summary>
        public string GetExecutableProgramPathForFile(string filePath, string externalVideoPlayerPath)
        {
            var extension = (Path.GetExtension(filePath) ?? string.Empty).ToLowerInvariant();
            if (!string.IsNullOrEmpty(externalVideoPlayerPath) && VideoExtensions.Contains(extension))
            {
                return externalVideoPlayerPath;
            }

            return FindExecutable(filePath);
        }

        public string FindExecutable(string path)
        {
            var extension = Path.GetExtension(path);
            if (string.IsNullOrEmpty(extension))
            {
                return string.Empty;
            }

            try
            {
                using (var extensionKey = Registry.ClassesRoot.OpenSubKey(extension))
                {
                    var progId = extensionKey?.GetValue(string.Empty) as string;
                    if (string.IsNullOrEmpty(progId))
                    {
                        return string.Empty;
                    }

                    using (var commandKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                    {
                        var command = commandKey?.GetValue(string.Empty) as string;
                        return ExecutableOfCommand(command);
                    }
                }
            }
            catch (Exception exception) when (exception is SecurityException || exception is IOException || exception is UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        private static string ExecutableOfCommand(string command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return string.Empty;
            }

            command = Environment.ExpandEnvironmentVariables(command.Trim());
            if (command.StartsWith("\""))
            {
                var end = command.IndexOf('"', 1);
                return end > 0 ? command.Substring(1, end - 1) : command.Trim('"');
            }

            var exe = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exe > 0 ? command.Substring(0, exe + 4) : command.Split(' ')[0];
        }

        /// <summary>
        /// A photo viewer library is run through rundll32 in full screen; any other program takes the file as
        /// its argument.
        /// </summary>
        public ExecutablePathAndArguments ProcessExecutableAndFilePathForPhotoViewerDll(string executablePath, string filePath)
        {
            if (!string.IsNullOrEmpty(executablePath) && executablePath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                return new ExecutablePathAndArguments("rundll32",
                    string.Format("\"{0}\" ImageView_Fullscreen \"{1}\"", executablePath, filePath));
            }

            return new ExecutablePathAndArguments(executablePath, string.Format("\"{0}\"", filePath));
        }

        public bool IsRecognisedImageFile(string fileName)
        {
            return ImageExtensions.Contains(ExtensionOf(fileName));
        }

        public bool IsExcelFile(string fileName)
        {
            return ExcelExtensions.Contains(ExtensionOf(fileName));
        }

        public bool IsWordFile(string fileName)
        {
            return WordExtensions.Contains(ExtensionOf(fileName));
        }

        /// <summary>
        /// Takes a file name or an extension (".docx").
        /// </summary>
        private static string ExtensionOf(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            return (fileName.StartsWith(".") ? fileName : Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
        }

        #endregion

        #region Text

        /// <summary>
        /// MD5 of the UTF-8 text followed by the salt, as lower-case hex.
        /// </summary>
        public string HashStringUTF8(string hashThis, string salt)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(hashThis + salt));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Whether the source matches the target, where the target may hold * wildcards (case ignored).
        /// </summary>
        public bool IsMatch(string source, string target)
        {
            if (source == null || target == null)
            {
                return false;
            }

            var pattern = "^" + Regex.Escape(target).Replace(@"\*", ".*") + "$";
            return Regex.IsMatch(source, pattern, RegexOptions.IgnoreCase);
        }

        #endregion

        #region Processes

        public string GetProcessNameById(int id)
        {
            try
            {
                using (var process = Process.GetProcessById(id))
                {
                    return process.ProcessName;
                }
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }

        public void KillProcessById(int id)
        {
            try
            {
                using (var process = Process.GetProcessById(id))
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
            catch (ArgumentException)
            {
                // already gone
            }
        }

        public void LaunchAudioSettings(IDesktopProcessManager desktopProcessManager, IntPtr handle)
        {
            var control = Path.Combine(Environment.SystemDirectory, "control.exe");
            var process = desktopProcessManager.CreateProcess(control, "mmsys.cpl", null);
            if (process != null && process.MainWindowHandle != IntPtr.Zero)
            {
                BringToFront(process.MainWindowHandle, handle, false);
            }
        }

        #endregion

        #region Windows

        public IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return _user32.FindWindow(lpClassName, lpWindowName);
        }

        public IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className, string windowText)
        {
            return _user32.FindWindowEx(parentHwnd, childAfterHwnd, className, windowText);
        }

        public bool EnableMenuItem(IntPtr hMenu, uint itemId, uint uEnable)
        {
            return _user32.EnableMenuItem(hMenu, itemId, uEnable);
        }

        public bool EnableWindow(IntPtr hWnd, bool bEnable)
        {
            return _user32.EnableWindow(hWnd, bEnable);
        }

        public IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert)
        {
            return _user32.GetSystemMenu(hWnd, bRevert);
        }

        public IntPtr GetDesktopHandle()
        {
            return _user32.GetDesktopWindow();
        }

        public RECT GetWindowRect(IntPtr hWnd)
        {
            RECT rect;
            _user32.GetWindowRect(hWnd, out rect);
            return rect;
        }

        public string GetWindowText(IntPtr hWnd)
        {
            var length = _user32.GetWindowTextLength(hWnd);
            var text = new StringBuilder(length + 1);
            _user32.GetWindowText(hWnd, text, text.Capacity);
            return text.ToString();
        }

        public string GetWindowClassName(IntPtr handle)
        {
            var className = new StringBuilder(256);
            _user32.GetClassName(handle, className, className.Capacity);
            return className.ToString();
        }

        public int GetWindowThreadProcessId(IntPtr hWnd)
        {
            int processId;
            _user32.GetWindowThreadProcessId(hWnd, out processId);
            return processId;
        }

        public int EnumWindows(CallBackPtr enumProc, int lParam)
        {
            return _user32.EnumWindows(enumProc, lParam);
        }

        public void GetAllWindowHandlers(CallBackPtr callBackPtr)
        {
            _user32.EnumWindows(callBackPtr, 0);
        }

        /// <summary>
        /// The top-level windows, topmost first.
        /// </summary>
        private List<IntPtr> GetTopLevelWindows()
        {
            var windows = new List<IntPtr>();
            _user32.EnumWindows((hwnd, lParam) =>
            {
                windows.Add(new IntPtr(hwnd));
                return true;
            }, 0);
            return windows;
        }

        public int GetTopMostWindow()
        {
            return GetTopLevelWindows().Where(_user32.IsWindowVisible).Select(w => w.ToInt32()).FirstOrDefault();
        }

        public bool IsItTruDatWindowIsVisible(IntPtr handle)
        {
            return _user32.IsWindowVisible(handle);
        }

        public bool BringToFront(IntPtr handle, IntPtr ownerHandle, bool applyZOrderTop = false)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            _user32.ShowWindow(handle, SW_RESTORE);
            _user32.SetWindowPos(handle, applyZOrderTop ? HWND_TOPMOST : HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW);
            return _user32.SetForegroundWindow(handle);
        }

        public bool BringToFront(IntPtr handle, IntPtr ownerHandle, bool existingProcess, RECT windowRect)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            _user32.ShowWindow(handle, existingProcess ? SW_RESTORE : SW_SHOW);
            _user32.SetWindowPos(handle, HWND_TOP, windowRect.Left, windowRect.Top, windowRect.Right - windowRect.Left,
                windowRect.Bottom - windowRect.Top, SWP_SHOWWINDOW);
            return _user32.SetForegroundWindow(handle);
        }

        public void SendItBack(IntPtr handle)
        {
            _user32.SetWindowPos(handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public void HideWindow(IntPtr handle)
        {
            _user32.ShowWindow(handle, SW_HIDE);
        }

        public void HideMinimizeAndMaximizeButtons(IntPtr handle)
        {
            var style = _user32.GetWindowLong(handle, GWL_STYLE);
            _user32.SetWindowLong(handle, GWL_STYLE, style & ~WS_MINIMIZEBOX & ~WS_MAXIMIZEBOX);
        }

        public void ShowHideTaskBar(bool isShow)
        {
            var taskBar = _user32.FindWindow("Shell_TrayWnd", null);
            if (taskBar != IntPtr.Zero)
            {
                _user32.ShowWindow(taskBar, isShow ? SW_SHOW : SW_HIDE);
            }
        }

        #endregion

        #region Attachment windows

        /// <summary>
        /// The visible top-level windows of the attachment's process, topmost first.
        /// </summary>
        private List<IntPtr> GetProcessWindows(RunningAttachment runningAttachment)
        {
            if (runningAttachment?.Process == null || runningAttachment.Process.HasExited)
            {
                return new List<IntPtr>();
            }

            var processId = runningAttachment.Process.Id;
            return GetTopLevelWindows().Where(w => _user32.IsWindowVisible(w) && GetWindowThreadProcessId(w) == processId).ToList();
        }

        /// <summary>
        /// The visible top-level windows whose title holds the attachment's file name.
        /// </summary>
        private List<IntPtr> GetWindowsTitledWith(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return new List<IntPtr>();
            }

            return GetTopLevelWindows().Where(w => _user32.IsWindowVisible(w)
                                                   && GetWindowText(w).IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public IntPtr GetHandleIfAttachmentOpened(RunningAttachment runningAttachment,
            Func<RunningAttachment, IntPtr, RunningAttachment> getRegisteredAttachment, bool isExternalAppUsed)
        {
            if (runningAttachment?.Process == null)
            {
                return IntPtr.Zero;
            }

            var candidates = new List<IntPtr>();
            if (runningAttachment.Window != IntPtr.Zero && _user32.IsWindowVisible(runningAttachment.Window))
            {
                candidates.Add(runningAttachment.Window);
            }

            candidates.AddRange(GetProcessWindows(runningAttachment));
            if (isExternalAppUsed)
            {
                candidates.AddRange(GetWindowsTitledWith(runningAttachment.GetFileNameWithoutExtension()));
            }

            foreach (var handle in candidates)
            {
                var registered = getRegisteredAttachment(runningAttachment, handle);
                if (registered == null || registered == runningAttachment)
                {
                    runningAttachment.Window = handle;
                    return handle;
                }
            }

            return IntPtr.Zero;
        }

        public bool IsAttachmentOpened(RunningAttachment runningAttachment,
            Func<RunningAttachment, IntPtr, RunningAttachment> getRegisteredAttachment)
        {
            return GetHandleIfAttachmentOpened(runningAttachment, getRegisteredAttachment, false) != IntPtr.Zero;
        }

        public IntPtr GetPdfWindowToBringForward(RunningAttachment runningAttachment, string fileName)
        {
            var window = GetWindowsTitledWith(fileName).FirstOrDefault();
            if (window == IntPtr.Zero)
            {
                window = GetProcessWindows(runningAttachment).FirstOrDefault();
            }

            if (window != IntPtr.Zero)
            {
                runningAttachment.Window = window;
            }

            return window;
        }

        public IntPtr GetAcrobatWindowsHandler(string pdfFileName)
        {
            return GetWindowsTitledWith(pdfFileName).FirstOrDefault();
        }

        public ICollection<IntPtr> GetWindowHandlersSortedByZOrder(IEnumerable<RunningAttachment> runningAttachments)
        {
            var handles = new HashSet<IntPtr>(runningAttachments.SelectMany(a => new[] { a.Window }.Concat(a.InternalHandles)));
            return GetTopLevelWindows().Where(handles.Contains).ToList();
        }

        public void BringWindowsToFront(IEnumerable<RunningAttachment> runningAttachments, IntPtr parentHandle)
        {
            foreach (var runningAttachment in runningAttachments)
            {
                if (runningAttachment.Window != IntPtr.Zero)
                {
                    BringToFront(runningAttachment.Window, parentHandle, false);
                }
            }
        }

        public void SetWindowHandlersByProcessId(List<RunningAttachment> runningAttachments)
        {
            foreach (var runningAttachment in runningAttachments)
            {
                var windows = GetProcessWindows(runningAttachment);
                if (windows.Count == 0)
                {
                    continue;
                }

                runningAttachment.Window = windows[0];
                runningAttachment.InternalHandles = windows;
            }
        }

        public List<IntPtr> GetOpenedWindowsByHWndAndNames(List<RunningAttachment> runningAttachments)
        {
            var opened = new List<IntPtr>();
            foreach (var runningAttachment in runningAttachments)
            {
                if (runningAttachment.Window != IntPtr.Zero && _user32.IsWindowVisible(runningAttachment.Window))
                {
                    opened.Add(runningAttachment.Window);
                }
                else
                {
                    opened.AddRange(GetWindowsTitledWith(runningAttachment.GetFileNameWithoutExtension()));
                }
            }

            return opened.Distinct().ToList();
        }

        public void HideAttachmentWindow(RunningAttachment runningAttachment)
        {
            foreach (var handle in new[] { runningAttachment.Window }.Concat(runningAttachment.InternalHandles).Distinct())
            {
                if (handle != IntPtr.Zero)
                {
                    HideWindow(handle);
                }
            }
        }

        public void HideMinimizedWindowsCompletely(RunningAttachment handle)
        {
            if (handle.IsMinimized)
            {
                HideAttachmentWindow(handle);
            }
        }

        #endregion

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteFile(string name);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetDllDirectory(string lpPathName);
    }
}
