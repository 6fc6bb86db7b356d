/*
 * Retry defaults: 6 retries, timeout 500, and 2 retries for connection checks.
 */
namespace SecureClientCore.Utility.ExecutionWithRetries
{
    public static class ExecutionWithRetriesConstants
    {
        public const int RetryCount = 6;
        public const int RetryTimeout = 500;
        public const int RetryCountForConnectionCheck = 2;
    }
}
