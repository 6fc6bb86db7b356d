/*
 * A plain item record: a string id, a name, a version number and a marking type, with no logic.
 */
using Surpass.Common.Model.Items.Interfaces;

namespace Surpass.Common.Model.Items
{
    public class Item : IItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public EItemMarkingType MarkingType { get; set; }
    }
}
