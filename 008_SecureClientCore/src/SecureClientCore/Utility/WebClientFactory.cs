/*
 * Creates IWebClient instances, each a new wrapper with its own System.Net.WebClient.
 */
namespace SecureClientCore.Utility
{
    public class WebClientFactory : IWebClientFactory
    {
        public IWebClient Build()
        {
            return new WebClient();
        }
    }
}
