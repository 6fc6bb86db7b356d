/*
 * Document-list strategy that asks the data layer for a document count for an item in an exam
 * session before any list is fetched.
 */
using System.Data;
using SecureClientCore.Utility;

namespace SecureClientCore.Data.Services.Documents
{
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
            // Only the out count is used. Zero or fewer documents makes this return false, so a
            // caller that checks this first would skip fetching the list.
            _data.GetNumberofDocuments(itemId, examSessionId, out int numOfDocuments);

            return numOfDocuments > 0;
        }

        public DataSet GetDocumentListForItemDataSet(string itemId, int examSessionId)
        {
            _data.GetDocumentListForItem(itemId, examSessionId, out DataSet dataSet);

            return dataSet;
        }

        public bool IsDocumentListForItemDataSetEmpty(DataSet dataSet)
        {
            // This always returns false, so this strategy never treats a fetched DataSet as empty,
            // unlike DocumentsStrategyHtml.
            return false;
        }

        public string BuildSuccessfulResultForDocument()
        {
            // Builds a plain success result, whereas the HTML variant builds it with
            // BuildFullResult.
            return _helperMethods.BuildSuccessfulResult(Constants.csDocumentResult);
        }
    }
}
