/*
 * Ties an item id and version to a path string, all set once in the constructor and readable only
 * through getters, so an instance never changes after it is built.
 */
using System;

namespace SecureClientCore.Local
{
    /// <summary>
    /// Reference to item's file on local machine
    /// </summary>
    internal class GroupedItemReference
    {
        private readonly String _itemId;
        private readonly Int32 _itemVersion;
        private readonly String _path;

        /// <summary>
        /// None of the arguments is checked, so null values are stored and returned as given.
        /// </summary>
        public GroupedItemReference(String itemId, Int32 itemVersion, String path)
        {
            _itemId = itemId;
            _itemVersion = itemVersion;
            _path = path;
        }

        public String FilePath
        {
            get { return _path; }
        }

        public String ItemId
        {
            get { return _itemId; }
        }

        public Int32 ItemVersion
        {
            get { return _itemVersion; }
        }
    }
}
