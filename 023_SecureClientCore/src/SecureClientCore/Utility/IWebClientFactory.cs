/*
 * Builds IWebClient instances, each IDisposable, so the caller owns disposal.
 */
namespace SecureClientCore.Utility
{
    public interface IWebClientFactory
    {
        IWebClient Build();
    }
}
