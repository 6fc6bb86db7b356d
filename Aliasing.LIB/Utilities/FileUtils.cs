/*
 * Reads file last-write times and reports whether a file was written after a remembered time.
 */
using System;
using System.IO;

namespace Aliasing.LIB.Utilities
{
    public static class FileUtils
    {
        public static bool IsFileModified(string filePath, DateTime previousWriteTime)
        {
            var fi = new FileInfo(filePath);
            // True only for a strictly later write time; equal times count as unmodified.
            return DateTime.Compare(previousWriteTime, fi.LastWriteTime) < 0;
        }

        public static DateTime GetWriteTime(string filePath)
        {
            var fi = new FileInfo(filePath);
            return fi.LastWriteTime;
        }
    }
}
