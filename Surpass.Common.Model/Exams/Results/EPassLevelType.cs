/*
 * Says how a result's pass level is expressed; the numbers match EExamPassType's Score, Percent
 * and Irt.
 */
namespace Surpass.Common.Model.Exams.Results
{
    public enum EPassLevelType
    {
        Mark = 0,
        Percentage = 1,
        Irt = 2,
    }
}
