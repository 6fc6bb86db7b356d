namespace Surpass.Common.Model.Exams.ScaleScoring
{
    public enum ScaleScoreType
    {
        Raw = 0,
        Irt = 1,

        // The raw mark is looked up in the mapping table.
        MarkMapping = Raw,

        // The ability estimate (theta) is scaled.
        Theta = Irt,
        Normal = Irt,

        // No scaling: the result stays a mark and percentage.
        Percentage = 2,
        StandardScaling = Percentage,
    }
}
