/*
 * Carries the section ID, flags and extended data that the mapper reads; IsBranching is accepted
 * only when IsAdaptive is also true.
 */
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
	public class ExamSection : IExamSection
	{
		public IExtendedExamSessionData ExtendedData { get; set; }
		
		public bool IsAdaptive { get; set; }
		
		public bool IsBranching { get; set; }
		
		public int SectionId { get; set; }
	}
}
