/*
 * Holds a file's path and extension, and treats the file as a page when its bare file name matches
 * Constants.PAGE_REGEX.
 */
using System.Text.RegularExpressions;

namespace SecureClientCore.Data.FileStorage
{
    public class FileInfo : IFileInfo
    {
        public string FullName { get; set; }
        public string Extension { get; set; }

        public bool IsPage()
        {
            string fileName = System.IO.Path.GetFileName(FullName);
            return new Regex(Constants.PAGE_REGEX).IsMatch(fileName);
        }
    }
}
