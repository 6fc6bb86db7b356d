/*
 * One section's branching rules. The mapper picks the entry whose SectionId matches the exam
 * section and validates each item rule's condition.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    using Models;

    internal interface IBranchingSectionRules
    {
        int SectionId { get; }

        string Name { get; }

        string Template { get; }

        BranchingItemRule[] ItemRules { get; }
    }
}
