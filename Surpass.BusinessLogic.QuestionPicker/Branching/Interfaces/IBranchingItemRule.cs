/*
 * A branching rule for one item: its id, a condition string and the item groups attached to it.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    using Models;

    internal interface IBranchingItemRule
    {
        string ItemId { get; }

        string Condition { get; }

        BranchingItemGroup[] ItemGroup { get; }
    }
}
