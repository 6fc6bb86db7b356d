/*
 * Hooks that vary how an item's document list is fetched, checked for emptiness and reported,
 * including whether the item id is added.
 */
using System.Data;

namespace SecureClientCore.Data.Services.Documents
{
    public interface IDocumentsStrategy
    {
        bool IncludeItemIdToDocumentListForItem();

        bool CanGetDocumentListForItem(string itemId, int examSessionId);

        DataSet GetDocumentListForItemDataSet(string itemId, int examSessionId);

        bool IsDocumentListForItemDataSetEmpty(DataSet dataSet);

        string BuildSuccessfulResultForDocument();
    }
}
