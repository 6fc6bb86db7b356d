namespace Surpass.Common.Model.Exams.ScaleScoring
{
    public enum ScaleScoreType
    {
        Raw = 0,
        Irt = 1
    }
}
