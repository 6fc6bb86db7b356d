namespace ZALNOLIA.Updater.Utility
{
    public interface ICompression
    {
        /// <summary>
        /// Unpacks the file into the directory it is in.
        /// </summary>
        bool DecompressFile(string filePath);
    }
}
