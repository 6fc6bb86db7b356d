/*
 * Gathers distinct item id and version pairs and formats them into one log line naming the user.
 * Duplicates collapse through the pair's equality, which ignores the case of the id.
 */
using System.Collections.Generic;
using System.Linq;

namespace SecureClientCore.Local
{
    public class DownloadedItemsLogMessage
    {
        private readonly ISet<ItemIdVersionPair> _itemIdVersionPairs = new HashSet<ItemIdVersionPair>();

        public bool IsEmpty
        {
            get { return !_itemIdVersionPairs.Any(); }
        }

        public void AppendItem(string id, int version)
        {
            _itemIdVersionPairs.Add(new ItemIdVersionPair(id, version));
        }

        public void ClearItems()
        {
            _itemIdVersionPairs.Clear();
        }

        public string GetTextForUser(string username)
        {
            // When no items have been added, the caller gets null rather than a message with an
            // empty list.
            if (IsEmpty)
                return null;

            // Each pair is rendered through its ToString, for example "Id:A1,Ver:2;Id:B7,Ver:1",
            // in whatever order the HashSet enumerates them.
            string itemsText = string.Join(";", _itemIdVersionPairs);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "[Directory Files Sync] User {0} downloaded latest files for items: {1}", username, itemsText);
        }
    }
}
