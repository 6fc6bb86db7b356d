/*
 * An item's result, which extends Item with marks and attempt state. Its computed properties read
 * MarkingType from Item.
 */
using Surpass.Common.Model.Items.Results.Interfaces;
using Surpass.Common.Model.Utilities.Mathematics;
using Surpass.Common.Model.Utilities.Mathematics.Rounding;

namespace Surpass.Common.Model.Items.Results
{
    public class ItemResult : Item, IItemResult
    {
        public decimal UserMark { get; set; }
        public decimal TotalMark { get; set; }
        public bool NonScored { get; set; }
        public decimal CalculatedUserMark
        {
            get
            {
                // UserMark acts as a fraction of TotalMark here. For example, 0.3333333333 times 3
                // is 0.9999999999, which rounds to 1.0000000 at 7 places.
                return SurpassMath.Round((UserMark * TotalMark), CustomItemMarkRounding.GetNumberOfDecimalPlacesForRounding(TotalMark), System.MidpointRounding.AwayFromZero);
            }
        }
        public decimal? MarkerUserMark { get; set; }
        public bool Attempted { get; set; }

        #region IItemResult
        public bool HumanMarkedCanBeAutoMarked
        {
            get
            {
                return (MarkingType == EItemMarkingType.HumanMarked) && (Attempted == false);
            }
        }

        public bool HumanMarked
        {
            get
            {
                return MarkingType == EItemMarkingType.HumanMarked;
            }
        }

        public bool SmartMarked
        {
            get
            {
                // True only for smart-marked items whose UserMark is below 1.
                return MarkingType == EItemMarkingType.SmartMarked && UserMark < 1;
            }
        }
        #endregion
    }
}
