/*
 * Holds one attached file's id and local path, plus its upload ids once they are known.
 */
namespace SecureClientCore.Local
{
    public class AttachedFile
    {
        /// <summary>
        /// Chains to the full constructor with UploadedId 0 and ManageUploadId null, the state
        /// before any upload.
        /// </summary>
        public AttachedFile(string fileId, string path)
            : this(fileId, path, 0, null)
        {
        }

        public AttachedFile(string fileId, string path, int uploadedId, string manageUploadId)
        {
            FileId = fileId;
            Path = path;
            UploadedId = uploadedId;
            ManageUploadId = manageUploadId;
        }

        public string Path { get; set; }

        public string FileId { get; set; }

        public int UploadedId { get; set; }

        public string ManageUploadId { get; set; }
    }
}
