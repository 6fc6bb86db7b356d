/*
 * Declares a single parameterless Send operation for a Google Analytics page request.
 */
namespace SecureClientCore.Analytics
{
    public interface IGoogleAnalyticsPageRequest
    {
        void Send();
    }
}
