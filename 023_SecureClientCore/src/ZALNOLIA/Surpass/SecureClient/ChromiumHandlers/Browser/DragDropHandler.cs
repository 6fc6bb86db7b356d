using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Refuses anything dragged into the browser (files or links from outside the exam).
    /// </summary>
    public class DragDropHandler : IDragHandler
    {
        public bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask)
        {
            return true;
        }
    }
}
