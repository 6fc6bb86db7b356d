namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    /// <summary>
    /// A section's passLevelType: the pass level value is a mark, a percentage or a theta. Same
    /// codes as the exam's pass type.
    /// </summary>
    internal enum SectionPassType
    {
        Mark = 0,
        Percent = 1,
        Theta = 2
    }
}
