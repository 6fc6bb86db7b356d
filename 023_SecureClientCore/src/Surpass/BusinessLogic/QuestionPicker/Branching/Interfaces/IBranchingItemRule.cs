using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    /// <summary>
    ///
    ///     This entity represents the a particular item rule within a section
    /// </summary>
    internal interface IBranchingItemRule
    {
        /// <summary>
        /// Id of item that the branching rule should be applied to
        /// </summary>
        string ItemId { get; }

        /// <summary>
        /// The Expression that is being used to evaluate the
        /// rule.
        /// </summary>
        string Condition { get; }

        /// <summary>
        /// Provides the structure of the rules and how they are
        /// matched with item groups.
        ///
        /// The set of rules defined in the integration XML will be deserialized
        /// into this object
        /// </summary>
        BranchingItemGroup[] ItemGroup { get; }
    }
}
