/*
 * Declares the probability of a correct or incorrect response at a given theta.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt.Probability
{
    internal interface IIrtPobabilityItemProvider
    {
        double GetProbability(ItemIrtParameters itemParameters, bool correct, double theta);
    }
}
