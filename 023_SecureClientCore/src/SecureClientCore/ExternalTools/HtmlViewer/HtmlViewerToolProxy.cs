/*
 * Holds the JSON data and language code that page script reads from the HTML viewer, and relays
 * the page's PDF selection back to the host as an event.
 */
namespace SecureClientCore.ExternalTools.HtmlViewer
{
    public class HtmlViewerToolProxy : IHtmlViewerToolProxy
    {
        private readonly string _languageCode;
        private string _data;

        /// <summary>
        /// The language code is fixed at construction, while the data can be replaced later through
        /// SetData.
        /// </summary>
        public HtmlViewerToolProxy(string data, string languageCode = "en")
        {
            _languageCode = languageCode;
            SetData(data);
        }

        public event PdfFileSelectionChanged PdfFileSelectionChangedEvent;

        public string GetData()
        {
            return _data;
        }

        public string GetLanguageCode()
        {
            return _languageCode;
        }

        public void SetData(string data)
        {
            _data = data;
        }

        public void SelectedPdfFileOrder(int selectedPdfFileOrder)
        {
            // With no subscribers the call does nothing.
            PdfFileSelectionChangedEvent?.Invoke(selectedPdfFileOrder);
        }
    }
}
