using System.Globalization;

namespace SecureClientCore.Utility.UploadDocument
{
    public static class CUploadChunkFileNameHelper
    {
        /// <summary>
        /// The zip entry name of one chunk of a document: the document's zip name and the chunk id.
        /// </summary>
        public static string GetFilename(string fileNameForZip, int chunkId)
        {
            return fileNameForZip + ".chunk" + chunkId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
