/*
 * Passes each read and write straight to System.IO.File, so code that depends on IFileWrapper can
 * be given another implementation, such as a test double, instead of touching disk.
 */
using System.IO;
using System.Text;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public class FileWrapper : IFileWrapper
    {
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public string ReadAllText(string path, Encoding encoding)
        {
            return File.ReadAllText(path, encoding);
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public void WriteAllText(string path, string contents, Encoding encoding)
        {
            File.WriteAllText(path, contents, encoding);
        }
    }
}
