/*
 * Declares one static read-only single-byte array field.
 */
namespace SecureClientCore.TimeExtension
{
    internal static class Comfort
    {
        public static readonly byte[] r = { 0x00 };
    }
}
