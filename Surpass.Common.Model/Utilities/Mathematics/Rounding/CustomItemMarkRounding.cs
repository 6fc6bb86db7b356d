/*
 * Picks how many decimal places an item mark keeps, so that its whole and decimal digits together
 * come to eight.
 */
using System;
using Surpass.Common.Model.Utilities.Mathematics;

namespace Surpass.Common.Model.Utilities.Mathematics.Rounding
{
    public static class CustomItemMarkRounding
    {
        public static int GetNumberOfDecimalPlacesForRounding(decimal totalMarks)
        {
            if (totalMarks <= 0)
                return 7;
            else
            {
                // For example, 5 gives 7 places, 250 gives 5 and 0.5 gives 8. Totals of zero or
                // less give 7.
                double numberOfWholeDigits = Math.Floor(Math.Log10((double)totalMarks));
                int numberOfDecimalPlaces = (int)(7.0 - numberOfWholeDigits);
                return numberOfDecimalPlaces;
            }
        }
    }
}
