using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    /// <summary>
    ///
    ///     This entity represents the a particular section within a xml document
    /// </summary>
    internal interface IBranchingSectionRules
    {
        /// <summary>
        /// Id of section that the branching rule should be applied to
        /// </summary>
        int SectionId { get; }

        /// <summary>
        /// Name of the section being targeted
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Composition of possible branching actions. For example, if the rule 
        /// in item group x is matched then item y is superseded by new item x for purposes of
        /// delivery
        /// </summary>
        string Template { get; }

        /// <summary>
        /// The particular rules that needs to be applied for this section
        /// </summary>
        BranchingItemRule[] ItemRules { get; }
    }
}
