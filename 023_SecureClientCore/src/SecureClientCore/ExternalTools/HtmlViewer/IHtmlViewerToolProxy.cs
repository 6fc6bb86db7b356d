/*
 * Proxy between the HTML viewer and its host: string data in and out, language code, and PDF
 * selection by integer order.
 */
namespace SecureClientCore.ExternalTools.HtmlViewer
{
    public delegate void PdfFileSelectionChanged(int order);

    public interface IHtmlViewerToolProxy {
        event PdfFileSelectionChanged PdfFileSelectionChangedEvent;

        string GetData();
        string GetLanguageCode();
        void SetData(string data);
        void SelectedPdfFileOrder(int selectedPdfFileOrder);
    }
}
