/*
 * Holds the JSON data and language code for the HTML viewer, and relays a chosen PDF order to
 * subscribers of PdfFileSelectionChangedEvent.
 */
using System.Windows.Forms;
using System.Web.Script.Serialization;
using SecureClientCore.StyleProfile;

namespace SecureClientCore.ExternalTools.HtmlViewer
{
    public class HtmlViewerToolProxy : IHtmlViewerToolProxy
    {
        private readonly string _languageCode;
        private string _data;

        public event PdfFileSelectionChanged PdfFileSelectionChangedEvent;

        public HtmlViewerToolProxy(string data, string languageCode = "en")
        {
            _languageCode = languageCode;
            // The constructor stores data through SetData, the same path later updates use.
            SetData(data);
        }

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
            // With no subscribers, the selection is dropped without error.
            if (PdfFileSelectionChangedEvent != null)
                PdfFileSelectionChangedEvent(selectedPdfFileOrder);
        }
    }
}
