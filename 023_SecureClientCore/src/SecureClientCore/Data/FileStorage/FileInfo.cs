/*
 * Holds a file's full path and extension, and marks page files by matching the file name against a
 * pattern.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace SecureClientCore.Data.FileStorage
{
    public class FileInfo : IFileInfo
    {
        public string FullName { get; set; }

        public string Extension { get; set; }

        public bool IsPage()
        {
            return new Regex("P[0-9]+.xml").IsMatch(Path.GetFileName(FullName));
        }

    }
}
