/*
 * Holds a static byte array that can be assigned only during type initialization.
 */
namespace SecureClientCore.Utility.ExecutionWithRetries
{
    internal static class Pan
    {
        public static readonly byte[] Data;
    }
}
