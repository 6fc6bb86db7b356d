/*
 * Carries extra exam session data for a section, here a single string of branching XML.
 */
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    public class ExtendedExamSessionData : IExtendedExamSessionData
    {
        [ExcludeFromCodeCoverage]
        public string BranchingXMLData { get; set; }
    }
}
