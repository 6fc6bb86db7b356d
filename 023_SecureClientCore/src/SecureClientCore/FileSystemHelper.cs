/*
 * Wraps a few System.IO calls behind IFileSystemHelper: reading a whole file into a byte array,
 * listing subdirectories and taking the file name from a path.
 */
using System;
using System.IO;
using SecureClientCore.Logging;

namespace SecureClientCore
{
    // This class is just a wrapper around (some) System.IO members, ostensibly for Mocking purposes - this should not be extended
    public class FileSystemHelper : IFileSystemHelper
    {
        public byte[] GetBytesFromFileUsingFileStream(string fullFilePath)
        {
            // FileShare.ReadWrite lets the open succeed even while other handles hold the file
            // open for reading or writing.
            using (FileStream fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                try
                {
                    byte[] result = new byte[fileStream.Length];

                    fileStream.Read(result, 0, Convert.ToInt32(fileStream.Length));
                    fileStream.Close();

                    return result;
                }
                catch (Exception e)
                {
                    // Failures while sizing or reading the buffer are logged and rethrown
                    // unchanged; a failure to open the file happens before this block and is not
                    // logged here.
                    Logger.GetInstance().LogException(e, "FileSystemHelper::GetBytesFromFileUsingFileStream()", "Exception", "FileSystemHelper");
                    throw;
                }
                finally
                {
                    fileStream.Close();
                }
            }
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
