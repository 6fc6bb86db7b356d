/*
 * Disposable download client: bytes from a Uri, a readable stream, or a saved file.
 */
using System;
using System.IO;

namespace SecureClientCore.Utility
{
    public interface IWebClient : IDisposable
    {
        byte[] DownloadData(System.Uri address);

        Stream OpenRead(string address);

        void DownloadFile(string address, string fileName);
    }
}
