using System.Runtime.InteropServices;

namespace ZALNOLIA.Surpass.SecureClient
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    /// <summary>
    /// The Internet Explorer browser's event interface, as far as WebBrowser2 listens to it (NavigateError).
    /// </summary>
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError(
            [In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
            [In] ref object url,
            [In] ref object frame,
            [In] ref object statusCode,
            [In, Out] ref bool cancel);
    }
}
