/*
 * A serializable switch for custom rounding, with the number of decimal places it uses.
 */
using System;

namespace Surpass.Common.Model.Exams.Rounding
{
    [Serializable]
    public class RoundingSettings
    {
        public bool CustomRoundingEnabled { get; set; }
        public int CustomRoundingDecimalPlaces { get; set; }
    }
}
