using System.Collections.Generic;
using SecureClientCore.Enums;

namespace SecureClientCore.Model.ExamStructure
{
    /// <summary>
    /// The exam's structure as read from the structure XML: sections, their groups and the items of each group.
    /// </summary>
    public class Exam
    {
        public List<Section> Sections { get; } = new List<Section>();
    }

    public class Section
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public List<Group> Groups { get; } = new List<Group>();
    }

    public class Group
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The items of the group by item id.
        /// </summary>
        public Dictionary<string, BaseItem> Items { get; } = new Dictionary<string, BaseItem>();
    }

    public class BaseItem
    {
        public string ItemId { get; set; }

        public bool IsKnownPageType { get; set; }

        public ComponentType ComponentType { get; set; }

        public ItemType Type { get; set; }

        /// <summary>
        /// The downloads (by url) started from this item.
        /// </summary>
        public List<string> BindedDownloadOperations { get; } = new List<string>();
    }
}
