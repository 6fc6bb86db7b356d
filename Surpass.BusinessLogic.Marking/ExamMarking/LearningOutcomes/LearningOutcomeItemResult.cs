using Surpass.Common.Model.Items.Results;

namespace Surpass.BusinessLogic.Marking.ExamMarking.LearningOutcomes
{
    /// <summary>
    /// Represents a <see cref="ItemResult"/> with a Learning Outcome name attached to it
    /// </summary>
    internal class LearningOutcomeItemResult : ItemResult
    {
        /// <summary>
        /// The name of the Learning Outcome
        /// </summary>
        public string LOName { get; set; }
    }
}
