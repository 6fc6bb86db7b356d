/*
 * Wraps System.Net.WebClient behind IWebClient, passing each call straight to the wrapped client.
 */
using System.Net;

namespace SecureClientCore.Utility
{
    internal class WebClient : IWebClient
    {
        private readonly System.Net.WebClient m_client;

        public WebClient()
        {
            m_client = new System.Net.WebClient();
        }

        public byte[] DownloadData(System.Uri address)
        {
            return m_client.DownloadData(address);
        }

        public System.IO.Stream OpenRead(string address)
        {
            return m_client.OpenRead(address);
        }

        public void DownloadFile(string address, string fileName)
        {
            m_client.DownloadFile(address, fileName);
        }

        public void Dispose()
        {
            m_client.Dispose();
        }
    }

    public class WebClientFactory : IWebClientFactory
    {
        /// <summary>
        /// Each call returns a new wrapper with its own System.Net.WebClient; the caller owns it,
        /// and disposing the wrapper disposes that client.
        /// </summary>
        public IWebClient Build()
        {
            return new WebClient();
        }
    }
}
