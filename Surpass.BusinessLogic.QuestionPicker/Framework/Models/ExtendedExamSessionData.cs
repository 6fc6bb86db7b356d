namespace Surpass.BusinessLogic.QuestionPicker.Framework.Models
{
    using System.Diagnostics.CodeAnalysis;
    using Interfaces;

    /// <summary>
    /// Only contain extended data of the question picker session.
    /// </summary>
    public class ExtendedExamSessionData : IExtendedExamSessionData
    {             
        /// <summary>
        /// Raw branching rules XML; must be non-blank for a branching section.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string BranchingXMLData { get; set; }       
    }
}
