namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    /// <summary>
    /// Whether an exam is marked for the first time, remarked or rescored.
    /// </summary>
    public enum EExamMarkingMethodolgy
    {
        NormalMarking,

        Remarking,

        ReScoring,

        // First-time marking of the raw responses: the pass mark, grade and original values come
        // from the structure, not from an earlier result.
        Standard = NormalMarking,

        StandardMarking = NormalMarking,

        FullMark = NormalMarking,

        RawScore = NormalMarking
    }
}
