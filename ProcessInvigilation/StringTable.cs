using System.Globalization;

namespace ProcessInvigilation
{
    /// <summary>
    /// The part's hidden strings are looked up by number; the lookup gives the number's text.
    /// </summary>
    internal static class StringTable
    {
        public static string Lookup(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
