namespace SecureClient.Common.RunningApplicationDetector;

using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The base class to detect whether an application is running.
/// Given a top-level application window, find first child window and call the abstract method until either:
/// 1) The window that indicates the application is running is found
/// 2) There are no more child windows
/// </summary>
public abstract class BaseRunningApplicationDetector
{
    private const int MaxClassNameLength = 128;

    /// <summary>
    /// Kept in a field so the delegate stays reachable while native code calls it during
    /// EnumChildWindows.
    /// </summary>
    private EnumChildCallback _callback;

    /// <summary>
    /// Returns true if &amp;&amp; only if the embedded application is running.
    /// Starts the child enumeration over the top window of the embedded application.
    /// </summary>
    public bool IsAppRunning()
    {
        var handle = FindWindowHandle();

        // Zero means no top window was found, so enumeration is skipped.
        if (handle == 0)
            return false;

        // Stays 0 unless EnumChildProc stores a positive value; any positive stored handle reports
        // the app as running.
        var flag = 0;

        _callback = EnumChildProc;
        EnumChildWindows(handle, _callback, ref flag);

        return flag > 0;
    }

    protected delegate bool EnumChildCallback(int hwnd, ref int lParam);

    [DllImport("user32.dll", EntryPoint = "FindWindowEx", CharSet = CharSet.Unicode)]
    protected static extern int FindWindowEx(int hwndParent, int hwndChildAfter, string lpszClass, int missing);

    [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
    protected static extern bool EnumChildWindows(int hWndParent, EnumChildCallback lpEnumFunc, ref int lParam);

    [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Unicode)]
    protected static extern int GetClassName(int hWnd, StringBuilder lpClassName, int nMaxCount);

    /// <summary>
    /// The method that is called for each child window.
    /// Once the indicator application window is found, the method should return false and save the handle in the lParam.
    /// </summary>
    /// <param name="hwndChild">A child application window handle</param>
    /// <param name="lParam">An indication window handle will be saved here</param>
    protected abstract bool EnumChildProc(int hwndChild, ref int lParam);
    /// <summary>
    /// Returns the window whose children are enumerated; 0 means not found.
    /// </summary>
    protected abstract int FindWindowHandle();

    protected static string GetClassName(int handle)
    {
        var classNameStringBuilder = new StringBuilder(MaxClassNameLength);
        // The return value is ignored: on failure the builder stays empty and an empty name is
        // returned. Longer names are truncated to fit the buffer.
        GetClassName(handle, classNameStringBuilder, MaxClassNameLength);
        return classNameStringBuilder.ToString();
    }
}
