using Surpass.BusinessLogic.QuestionPicker.Branching.Models;

namespace Surpass.BusinessLogic.QuestionPicker.Branching.Interfaces
{
    /// <summary>
    /// Provides the basic structure to the xml contained with
    /// the BranchingData element of the integration XML that the branching
    /// service will also be processing.
    /// </summary>
    internal interface IBranchingSection
    {
        /// <summary>
        /// Sections associated to this integration file
        /// </summary>
        BranchingSectionRules[] BranchingSectionRules { get; }

        /// <summary>
        /// Version number of xml
        /// </summary>
        decimal Version { get; }
    }
}
