using Surpass.Common.Model.Exams.Enums;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    /// <summary>
    /// Represents section data that is enough to execute a calculation
    /// </summary>
    internal class Section
    {
        /// <summary>
        /// Gets the id of the section
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets the pass value (indicating cut they need to pass)
        /// </summary>
        public decimal PassValue { get; }

        /// <summary>
        /// Gets the pass type (indicating if the pass value is a raw or percentage cut)
        /// </summary>
        public EExamPassType PassType { get; }

        /// <summary>
        /// Creates a new instance of a section
        /// </summary>
        /// <param name="id"></param>
        /// <param name="passValue"></param>
        /// <param name="passType"></param>
        public Section(int id, decimal passValue, EExamPassType passType)
        {
            // Fixed after construction. PassType decides whether PassValue is a mark or a
            // percentage; for example, Percentage with 60 means 60% of the section total.
            Id = id;
            PassValue = passValue;
            PassType = passType;
        }

    }
}
