/*
 * Holds a static byte array that can be assigned only during type initialization.
 */
namespace SecureClientCore.Web
{
    internal static class Duck
    {
        public static readonly byte[] Data;
    }
}
