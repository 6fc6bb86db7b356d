/*
 * Wraps System.Net.WebClient behind IWebClient, passing each call straight to one inner client
 * created in the constructor, which Dispose releases.
 */
using System;
using System.IO;

namespace SecureClientCore.Utility
{
    internal class WebClient : IWebClient, IDisposable
    {
        private readonly System.Net.WebClient m_client;

        public WebClient()
        {
            m_client = new System.Net.WebClient();
        }

        public byte[] DownloadData(Uri a_url)
        {
            return m_client.DownloadData(a_url);
        }

        public Stream OpenRead(string a_string)
        {
            return m_client.OpenRead(a_string);
        }

        public void DownloadFile(string a_address, string a_fileName)
        {
            m_client.DownloadFile(a_address, a_fileName);
        }

        public void Dispose()
        {
            m_client.Dispose();
        }
    }
}
