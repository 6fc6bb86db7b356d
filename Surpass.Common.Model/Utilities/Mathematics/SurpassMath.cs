/*
 * Rounding wrappers around Math.Round that default to rounding midpoints away from zero rather
 * than to even.
 */
using System;

namespace Surpass.Common.Model.Utilities.Mathematics
{
public static class SurpassMath
{
    #region Rounding
    /// <summary>
    /// For example, 2.5 rounded to 0 places gives 3 here, whereas Math.Round's own default gives 2.
    /// </summary>
    public static decimal Round(decimal valueToRound, int decimalPlaces, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
    {
        return Math.Round(valueToRound, decimalPlaces, midpointRounding);
    }

    public static double Round(double valueToRound, int decimalPlaces, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
    {
        return Math.Round(valueToRound, decimalPlaces, midpointRounding);
    }
    #endregion
}
}
