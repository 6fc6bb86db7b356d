/*
 * Computes a weighted mark for a set of option marks. Marks are sorted highest first and cut to
 * the maximum selection count. The top minimum-count marks are always counted, even when negative,
 * and beyond those only positive marks add up. An exclusive option, when its index is given and is
 * not -1, is removed first and returned instead if its mark beats that total.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Surpass.BusinessLogic.Marking.Utility.CalculateHelpers
{
    public class MRQWeightedTotalMarkCalculator
    {
        public static int Calculate(IEnumerable<int> markArray, int? maxNumberOfSelections, int? minNumberOfSelections,
            int? exclusiveOptionIndex = null)
        {
            // Example: marks [5,-2,3,10] with exclusive index 3, no maximum and minimum 1: the 10
            // is set aside, [5,3,-2] gives 5 + 3 = 8, and the result is max(10, 8) = 10.
            int minPartSum = 0, exclusivePart = 0;

            if (exclusiveOptionIndex.HasValue && exclusiveOptionIndex != -1)
            {
                exclusivePart = markArray.ToList().ElementAt((int) exclusiveOptionIndex);

                var partBeforeOptions = markArray.Take((int) exclusiveOptionIndex);
                markArray = markArray.Count() > exclusiveOptionIndex + 1
                    ? partBeforeOptions.Concat(markArray.Skip((int) exclusiveOptionIndex + 1))
                    : partBeforeOptions;
            }

            markArray = markArray.OrderByDescending(x => x);

            if (maxNumberOfSelections != null)
            {
                markArray = markArray.Take((int)maxNumberOfSelections);
            }

            if (minNumberOfSelections != null)
            {
                minPartSum = markArray.Take((int) minNumberOfSelections).Sum();
                markArray = markArray.Skip((int) minNumberOfSelections);
            }

            var weigtedtotal = minPartSum + (markArray.Where(x => x > 0).Sum());

            if (exclusiveOptionIndex.HasValue && exclusiveOptionIndex != -1)
            {
                return Math.Max(exclusivePart, weigtedtotal);
            }

            return weigtedtotal;
        }
    }
}
