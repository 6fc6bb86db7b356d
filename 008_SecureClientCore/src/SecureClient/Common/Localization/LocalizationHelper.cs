namespace SecureClient.Common.Localization
{
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Using LocalizationHelper we can force .net application to use specific language that we need
    /// This will help as to show some text when application is running on English but some other when on Dutch.
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// Sets the culture and UI culture of the current thread for the given language.
        /// </summary>
        /// <param name="langCode">Use two letter ISO codes for language, e.g "EN"</param>
        public static void SetCurrentLocalization(string langCode)
        {
            // The comparison is an ordinal, case-sensitive match against SupportedLangCodes.NL.
            // Any other value, including null, gets "en".
            var culture = GetCulture(langCode);

            Thread.CurrentThread.CurrentCulture = culture;
            // UI culture decides which resource set ResourceManager.GetString reads. Culture
            // decides number and date formatting. Only the calling thread changes.
            Thread.CurrentThread.CurrentUICulture = culture;

            // ensure dot used for decimal place 
            culture.NumberFormat.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Gets the CultureInfo associated with the selected culture.
        /// </summary>
        /// <param name="langCode">Can be EN for English and NL for Dutch.</param>
        public static CultureInfo GetCulture(string langCode)
            => langCode == SupportedLangCodes.NL ? new CultureInfo("nl") : new CultureInfo("en");
    }
}
