using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// Zip packing of updates and backups. An update zip holds a folder named after its version, so
    /// unpacking it beside itself adds that version to the updates store.
    /// </summary>
    public class CZip : ICompression
    {
        public bool DecompressFile(string filePath)
        {
            try
            {
                string targetDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));
                new FastZip().ExtractZip(filePath, targetDirectory, null);
                return true;
            }
            catch (Exception e)
            {
                CLog.WriteError("Issue while unpacking: " + filePath, e);
                return false;
            }
        }

        public bool CompressDirectory(string directoryPath, string zipFilePath)
        {
            try
            {
                new FastZip().CreateZip(zipFilePath, directoryPath, true, null);
                return true;
            }
            catch (Exception e)
            {
                CLog.WriteError("Issue while packing: " + directoryPath, e);
                return false;
            }
        }
    }
}
