/*
 * File read and write operations on whole text, with optional encoding, that FileWrapper
 * implements.
 */
using System.Text;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public interface IFileWrapper
    {
        string ReadAllText(string path);
        string ReadAllText(string path, Encoding encoding);
        void WriteAllText(string path, string contents);
        void WriteAllText(string path,string contents, Encoding encoding);
    }
}
