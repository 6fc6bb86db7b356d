/*
 * The section input to the picker. The mapper rejects a section with both flags set and reads
 * ExtendedData only for branching sections.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    using System.Diagnostics.CodeAnalysis;
    using Interfaces;

    [ExcludeFromCodeCoverage]
    public class ExamSection : IExamSection
    {       
        public bool IsAdaptive { get; set; }

        public bool IsBranching { get; set; }

        public int SectionId { get; set; }

        public IExtendedExamSessionData ExtendedData { get; set; }
    }
}
