/*
 * Puts file and directory access behind IFileSystemHelper: whole-file reads that log failures,
 * plus directory listing and file-name extraction passed straight to System.IO.
 */
using System;
using SecureClientCore.Logging;
using System.IO;

namespace SecureClientCore
{
    public class FileSystemHelper : IFileSystemHelper
    {
        public byte[] GetBytesFromFileUsingFileStream(string fullFilePath)
        {
            byte[] bArray = null;
            // FileShare.ReadWrite lets the open succeed while another process has the file open
            // for writing; an open failure throws before the try, so it is not logged.
            FileStream fs = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
                byte[] content = new byte[fs.Length];
                fs.Read(content, 0, Convert.ToInt32(fs.Length));
                bArray = content;
                fs.Close();
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, nameof(FileSystemHelper), nameof(GetBytesFromFileUsingFileStream), "[Issue getting the bytes. This may be because another process has the exam open]");
                // Rethrows after logging, so callers still get the original exception.
                throw;
            }
            finally
            {
                fs.Close();
            }
            return bArray;
        }

        public string[] GetDirectories(string pathToSearch)
        {
            return Directory.GetDirectories(pathToSearch);
        }

        public string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }
    }
}
