/*
 * Sets the current thread's UI and formatting culture to US English or Arabic, always forcing a
 * period as the decimal separator.
 */
using System.Globalization;
using System.Threading;

namespace SecureClient.Common.Localization
{
    public static class LocalizationHelper
    {
        public static void SetCurrentLocalization(string langCode)
        {
            CultureInfo newCulture = GetCulture(langCode);

            newCulture.NumberFormat.NumberDecimalSeparator = ".";

            Thread.CurrentThread.CurrentUICulture = newCulture;

            Thread.CurrentThread.CurrentCulture = newCulture;
        }

        public static CultureInfo GetCulture(string langCode)
        {
            bool storeInEnglish = langCode == "en";

            // Anything other than exactly "en", including null or "en-GB", selects Arabic.
            return !storeInEnglish ? new CultureInfo("ar") : new CultureInfo("en-US");
        }
    }
}
