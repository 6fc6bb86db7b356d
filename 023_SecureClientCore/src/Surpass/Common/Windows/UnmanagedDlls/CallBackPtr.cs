namespace Surpass.Common.Windows.UnmanagedDlls
{
    /// <summary>
    /// EnumWindows callback: the window handle and the value passed to EnumWindows; return false to stop.
    /// </summary>
    public delegate bool CallBackPtr(int hwnd, int lParam);
}
