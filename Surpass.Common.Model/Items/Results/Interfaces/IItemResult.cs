/*
 * Defines the contract for one item's marking result, including the mark scaled by the total and
 * flags derived from the marking type.
 */
using Surpass.Common.Model.Items.Results;

namespace Surpass.Common.Model.Items.Results.Interfaces
{
    public interface IItemResult
    {
        decimal UserMark { get; set; }
        decimal TotalMark { get; set; }
        bool NonScored { get; set; }
        decimal CalculatedUserMark { get; }
        decimal? MarkerUserMark { get; set; }
        bool Attempted { get; set; }
        bool HumanMarkedCanBeAutoMarked { get; }
        bool HumanMarked { get; }
        bool SmartMarked { get; }
    }
}
