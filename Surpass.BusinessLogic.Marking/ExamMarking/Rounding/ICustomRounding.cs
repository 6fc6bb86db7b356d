/*
 * Declares how rounding settings choose a decimal-place count, given a default to fall back to.
 */
using Surpass.Common.Model.Exams.Rounding;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Rounding
{
    internal interface ICustomRounding
    {
        int SetCustomRoundingDecimalPlaces(RoundingSettings roundingSettings, int defaultNoOfDecimalPlaces);
    }
}
