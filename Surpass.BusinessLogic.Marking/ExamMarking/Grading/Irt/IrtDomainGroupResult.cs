/*
 * Holds the theta and scaled theta calculated for one named IRT domain group; either may be null.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt
{
    public class IrtDomainGroupResult
    {
        public string GroupName { get; set; }

        public decimal? Theta { get; set; }

        public decimal? ScaledTheta { get; set; }
    }
}
