namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// The store that downloaded updates are written to and unpacked in.
    /// </summary>
    public interface IStorage
    {
        string StoreByteArray(byte[] bytes, string fileExtension);

        decimal[] GetListOfAvailableUpdates();

        bool DecompressFile(ICompression decompressor, string filename);

        bool DeleteFile(string filename);
    }
}
