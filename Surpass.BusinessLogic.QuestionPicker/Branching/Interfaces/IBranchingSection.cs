/*
 * Root of the deserialised branching data: a version number and the rule sets for each section.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    using Models;

    internal interface IBranchingSection
    {
        decimal Version { get; }

        BranchingSectionRules[] BranchingSectionRules { get; }
    }
}
