/*
 * Implements the document-list strategy for the non-HTML path. It asks the data layer for a
 * document count before fetching, never reports a fetched set as empty and does not include the
 * item id. Results are wrapped by BuildSuccessfulResult over DataProcessor.EdgeXml.
 */
namespace SecureClientCore.Data.Services.Documents
{
    using System.Data;
    using SecureClientCore.Utility;

    public class DocumentsStrategy : IDocumentsStrategy
    {
        private readonly IData _data;

        private readonly IHelperMethods _helperMethods;

        public DocumentsStrategy(IData data, IHelperMethods helperMethods)
        {
            _data = data;
            _helperMethods = helperMethods;
        }

        public bool IncludeItemIdToDocumentListForItem()
        {
            return false;
        }

        public bool CanGetDocumentListForItem(string itemId, int examSessionId)
        {
            int rowsAffected;
            // Only the out count is used; any positive count permits fetching the list.
            _data.GetNumberofDocuments(itemId, examSessionId, out rowsAffected);
            return rowsAffected > 0;
        }

        public DataSet GetDocumentListForItemDataSet(string itemId, int examSessionId)
        {
            DataSet dataSet;
            _data.GetDocumentListForItem(itemId, examSessionId, out dataSet);
            return dataSet;
        }

        public bool IsDocumentListForItemDataSetEmpty(DataSet dataSet)
        {
            // Always false, so the fetched set is never treated as empty on this path, whatever it
            // holds.
            return false;
        }

        public string BuildSuccessfulResultForDocument()
        {
            return _helperMethods.BuildSuccessfulResult(DataProcessor.EdgeXml);
        }
    }
}
