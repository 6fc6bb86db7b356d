/*
 * Holds extended session data, here a single settable string of branching XML.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces
{
    public interface IExtendedExamSessionData
    {
        string BranchingXMLData { get; set; }
    }
}
