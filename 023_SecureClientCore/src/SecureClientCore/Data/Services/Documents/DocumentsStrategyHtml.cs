/*
 * HTML counterpart of DocumentsStrategy: it skips the count pre-check, fetches through the HTML
 * data query and decides emptiness from the returned set. It includes the item id and builds its
 * result with BuildFullResult rather than BuildSuccessfulResult.
 */
namespace SecureClientCore.Data.Services.Documents
{
    using System.Data;
    using SecureClientCore.Utility;

    public class DocumentsStrategyHtml : IDocumentsStrategy
    {
        private readonly IData _data;

        private readonly IHelperMethods _helperMethods;

        public DocumentsStrategyHtml(IData data, IHelperMethods helperMethods)
        {
            _data = data;
            _helperMethods = helperMethods;
        }

        public bool IncludeItemIdToDocumentListForItem()
        {
            return true;
        }

        public bool CanGetDocumentListForItem(string itemId, int examSessionId)
        {
            // No pre-check; emptiness is judged after fetching by
            // IsDocumentListForItemDataSetEmpty.
            return true;
        }

        public DataSet GetDocumentListForItemDataSet(string itemId, int examSessionId)
        {
            DataSet dataSet;
            _data.GetDocumentListForItemHtml(itemId, examSessionId, out dataSet);
            return dataSet;
        }

        public bool IsDocumentListForItemDataSetEmpty(DataSet dataSet)
        {
            // Empty means no tables, or no rows in the first table; a null set throws.
            return dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0;
        }

        public string BuildSuccessfulResultForDocument()
        {
            return _helperMethods.BuildFullResult(DataProcessor.EdgeXml, 0, false);
        }
    }
}
