/*
 * Holds the branching rules as XML text; the mapper rejects a branching section whose text is null
 * or whitespace.
 */
using System.Diagnostics.CodeAnalysis;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    public class ExtendedExamSessionData : IExtendedExamSessionData
    {
        [ExcludeFromCodeCoverage]
        public string BranchingXMLData { get; set; }
    }
}
