/*
 * Document-list strategy for the HTML5 integration. It skips the count check, asks for the item id
 * to be included with the list, and decides whether the list is empty by inspecting the returned
 * DataSet.
 */
using System.Data;
using SecureClientCore.Utility;

namespace SecureClientCore.Data.Services.Documents
{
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
            // For the HTML5 integration there is no way to count the number of documents so always attempt to get document list.
            return true;
        }

        public DataSet GetDocumentListForItemDataSet(string itemId, int examSessionId)
        {
            _data.GetDocumentListForItemHtml(itemId, examSessionId, out DataSet resultsDataSet);

            return resultsDataSet;
        }

        public bool IsDocumentListForItemDataSetEmpty(DataSet dataSet)
        {
            // The list counts as empty when there are no tables, or when the first table has no
            // rows; any further tables are not checked. A null dataSet throws here.
            return dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0;
        }

        public string BuildSuccessfulResultForDocument()
        {
            const bool includeDocName = false;

            // Uses BuildFullResult with the document name left out and 0 passed as given, instead
            // of DocumentsStrategy's BuildSuccessfulResult.
            return _helperMethods.BuildFullResult(Constants.csDocumentResult, 0, includeDocName);
        }
    }
}
