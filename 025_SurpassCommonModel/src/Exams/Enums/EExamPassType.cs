namespace Surpass.Common.Model.Exams.Enums
{
    public enum EExamPassType
    {
        Score = 0,
        Percent = 1,
        Irt = 2,
    }
}
