namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    /// <summary>
    /// Whether an exam is marked for the first time, remarked or rescored.
    /// </summary>
    public enum EExamMarkingMethodolgy
    {
        NormalMarking,

        Remarking,

        ReScoring
    }
}
