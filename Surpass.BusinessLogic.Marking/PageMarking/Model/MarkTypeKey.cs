/*
 * Mark calculation styles numbered from 0: standard, weighted, combination, balanced.
 */
namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    internal enum MarkTypeKey
    {
        Standard = 0, 
        Weighted,
        Combination,
        Balanced
    }
}
