/*
 * Puts file byte reads, subdirectory listing and taking a file name from a path behind a
 * replaceable interface.
 */
namespace SecureClientCore
{
    public interface IFileSystemHelper
    {
        byte[] GetBytesFromFileUsingFileStream(string fullFilePath);

        string[] GetDirectories(string pathToSearch);

        string GetFileName(string filePath);
    }
}
