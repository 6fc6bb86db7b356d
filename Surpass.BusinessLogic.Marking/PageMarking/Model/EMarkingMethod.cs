/*
 * Chooses how a component's mark is combined: cumulative, absolute or not marked.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    internal enum EMarkingMethod
    {
        Cumulative,
        Absolute,
        NotMarked,
    }
}
