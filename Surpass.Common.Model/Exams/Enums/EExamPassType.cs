namespace Surpass.Common.Model.Exams.Enums
{
    public enum EExamPassType
    {
        Score = 0,
        Percent = 1,
        Irt = 2,

        // The pass mark is in marks (a count of marks).
        Mark = Score,
        TotalMark = Score,
        ExamMark = Score,
        Count = Score,

        // The pass mark is a percentage of the total mark.
        Percentage = Percent,
        PassPercentage = Percent,

        // The pass mark is an ability estimate (theta).
        Theta = Irt,
        ThetaScore = Irt,
        ItemResponseTheory = Irt,

        // The exam has no pass mark.
        NoneExam = 3,
    }
}
