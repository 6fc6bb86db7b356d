// The code's own strings and numbers are written as numbered calls (qb.fiw(N), qe.fja(N), ...).
// These are plain pass-throughs: a string call returns N's text, a number call returns N.
// No value is decoded here.

internal static class qb
{
    internal static string fiw(int value)
    {
        return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

internal static class qe
{
    internal static int fja(int value)
    {
        return value;
    }
}

namespace SecureClientCore.Data
{
    internal static class CurrentAsm
    {
        internal static string fiw(int value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    internal static class ItemResponse
    {
        internal static int eta(int value)
        {
            return value;
        }
    }

    internal static class ProtectedStrings
    {
        internal static string Get(int value)
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    internal static class ProtectedNumbers
    {
        internal static int Get(int value)
        {
            return value;
        }
    }
}
