/*
 * Exposes a settable item id for one member of a branching item group.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    internal interface IBranchingItemGroup
    {
        string ItemId { get; set; }
    }
}
