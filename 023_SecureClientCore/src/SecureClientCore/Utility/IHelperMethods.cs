/*
 * Window, process and file helpers, plus builders for result strings. Window handles travel as
 * IntPtr between calls such as FindWindow, GetWindowRect and BringToFront, though GetTopMostWindow
 * and GetWindowThreadProcessId return int. Attachment methods take RunningAttachment objects and,
 * where needed, a caller-supplied delegate that maps an attachment and a handle to its registered
 * attachment.
 */
using System;
using System.Collections.Generic;
using SecureClientCore.Attachments;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Inherits IHelperMethodsCommon, so an implementation must supply those members too.
    /// </summary>
    public interface IHelperMethods : SecureClient.Common.IHelperMethodsCommon
    {
        IntPtr GetPdfWindowToBringForward(RunningAttachment runningAttachment, string fileName);
        IntPtr FindWindow(string lpClassName, string lpWindowName);
        string LocalMachineData { get; }

        /// <summary>
        /// windowRect is a RECT, the type GetWindowRect returns, so a saved rectangle can be passed
        /// back in.
        /// </summary>
        bool BringToFront(IntPtr handle, IntPtr ownerHandle, bool existingProcess,
            Surpass.Common.Windows.UnmanagedDlls.RECT windowRect);

        /// <summary>
        /// The Build methods each turn a message into a string, varying by error code, keycode,
        /// time and offline flags.
        /// </summary>
        string BuildExamUploadErrorReturn(string messageToReturn, int errorCode, string keycode);

        string BuildFullReturn(string messageToReturn, int errorCode);
        string BuildFullResult(string messageToReturn, int errorCode, bool includeTime);
        string BuildFullReturn(string messageToReturn, int errorCode, bool offline);

        string BuildMemoryStickErrorReturn(string messageToReturn, int errorCode);

        string BuildNonFatalFullReturn(string messageToReturn, int errorCode);

        string BuildSuccessfulResult(string messageToReturn);

        /// <summary>
        /// Calls that omit includeSystemTime pass false.
        /// </summary>
        string BuildSuccessfulResult(string messageToReturn, bool addReturnNode, bool includeSystemTime = false);

        void ClearDocumentsForExam(string keycode);

        void ClearDownloadFolder();

        void DecryptFile(string sourceFile, string destinationFile);

        bool EnableMenuItem(IntPtr hMenu, uint itemId, uint uEnable);

        bool EnableWindow(IntPtr hWnd, bool bEnable);

        string GetExecutableProgramPathForFile(string filePath, string externalVideoPlayerPath);

        ExecutablePathAndArguments ProcessExecutableAndFilePathForPhotoViewerDll(string executablePath,
            string filePath);

        /// <summary>
        /// className is an IntPtr here, unlike the string taken by FindWindow.
        /// </summary>
        IntPtr FindWindowEx(IntPtr parentHwnd, IntPtr childAfterHwnd, IntPtr className,
            string windowText);

        IntPtr GetAcrobatWindowsHandler(string pdfFileName);

        /// <summary>
        /// Returns void, so results reach the caller only through the CallBackPtr it supplies.
        /// </summary>
        void GetAllWindowHandlers(
            Surpass.Common.Windows.UnmanagedDlls.CallBackPtr callBackPtr);

        string GetDownloadFolderPath();

        string GetProcessNameById(int id);

        IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        int GetTopMostWindow();

        Surpass.Common.Windows.UnmanagedDlls.RECT GetWindowRect(IntPtr hWnd);

        string GetWindowText(IntPtr hWnd);

        int GetWindowThreadProcessId(IntPtr hWnd);

        string HashStringUTF8(string hashThis, string salt);

        void HideAttachmentWindow(RunningAttachment runningAttachment);

        void HideMinimizeAndMaximizeButtons(IntPtr handle);

        void HideWindow(IntPtr handle);

        bool IsItTruDatWindowIsVisible(IntPtr handle);

        bool IsMatch(string source, string target);

        bool IsRecognisedImageFile(string fileName);
        bool IsExcelFile(string fileName);
        bool IsWordFile(string fileName);

        void KillProcessById(int id);

        void LaunchAudioSettings(Surpass.Common.DesktopManagement.IDesktopProcessManager desktopProcessManager, IntPtr handle);

        void ShowHideTaskBar(bool isShow);

        /// <summary>
        /// The caller supplies the lookup from an attachment and a handle to the registered
        /// attachment.
        /// </summary>
        bool IsAttachmentOpened(RunningAttachment runningAttachment,
            Func<RunningAttachment, IntPtr, RunningAttachment> getRegisteredAttachment);

        /// <summary>
        /// Same lookup as IsAttachmentOpened, but returns the handle and takes a flag for an
        /// external app.
        /// </summary>
        IntPtr GetHandleIfAttachmentOpened(RunningAttachment runningAttachment,
            Func<RunningAttachment, IntPtr, RunningAttachment> getRegisteredAttachment, bool isExternalAppUsed);

        /// <summary>
        /// Returns the handles as an ICollection ordered by Z order.
        /// </summary>
        ICollection<IntPtr> GetWindowHandlersSortedByZOrder(IEnumerable<RunningAttachment> runningAttachments);

        void BringWindowsToFront(IEnumerable<RunningAttachment> runningAttachments, IntPtr parentHandle);

        void SetWindowHandlersByProcessId(List<RunningAttachment> runningAttachments);

        List<IntPtr> GetOpenedWindowsByHWndAndNames(List<RunningAttachment> runningAttachments);

        string FindExecutable(string path);

        string GetLocalStoragePath();

        int EnumWindows(Surpass.Common.Windows.UnmanagedDlls.CallBackPtr enumProc, int lParam);

        bool UnblockFile(string path);

        void HideMinimizedWindowsCompletely(RunningAttachment handle);

        IntPtr GetDesktopHandle();

        bool UncFileExists(string filePath);

        bool SetDllDirectories();
    }
}
