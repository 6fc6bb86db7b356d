/*
 * Defines the contract for an item's identity, name, version and marking type.
 */
namespace Surpass.Common.Model.Items.Interfaces
{
    public interface IItem
    {
        string ID { get; set; }
        string Name { get; set; }
        int Version { get; set; }
        EItemMarkingType MarkingType { get; set; }
    }
}
