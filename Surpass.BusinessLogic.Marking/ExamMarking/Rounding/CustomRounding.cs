namespace Surpass.BusinessLogic.Marking.ExamMarking.Rounding
{
    using Surpass.Common.Model.Exams.Rounding;

    /// <summary>
    /// Chooses how many decimal places to round to. Custom places apply only when settings exist
    /// and custom rounding is enabled; otherwise the default is used.
    /// </summary>
    internal class CustomRounding : ICustomRounding
    {
        /// <summary>
        /// Set score rounding to rounding setting mentioned in "roundingSettings"
        /// </summary>
        /// <param name="roundingSettings">Rounding setting reference</param>
        /// <param name="defaultNoOfDecimalPlaces">Default rounding setting value</param>
        /// <returns>Rounding decimal places</returns>
        public int SetCustomRoundingDecimalPlaces(RoundingSettings roundingSettings, int defaultNoOfDecimalPlaces)
        {
            return roundingSettings != null
                       ? roundingSettings.CustomRoundingEnabled
                                             ? roundingSettings.CustomRoundingDecimalPlaces
                                             : defaultNoOfDecimalPlaces
                       : defaultNoOfDecimalPlaces;
        }
    }
}
