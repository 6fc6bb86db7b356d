/*
 * Keeps an in-memory list of attached-file records, each pairing a file id with a local path and
 * optional upload identifiers, and finds them by path or by file id. Lookups scan the list in
 * insertion order and return the first match or null. Add does not check for duplicates, so an
 * earlier entry with the same path or id hides later ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace SecureClientCore.Local
{
    public class AttachedFilesStorage
    {
        private readonly List<AttachedFile> _attachedFiles = new List<AttachedFile>();
        public void Add(AttachedFile attachedFile)
        {
            _attachedFiles.Add(attachedFile);
        }

        public AttachedFile GetByPath(string fullFilePath)
        {
            return _attachedFiles.FirstOrDefault(a => a.Path == fullFilePath);
        }

        public AttachedFile GetByFileId(string fileId)
        {
            return _attachedFiles.FirstOrDefault(a => a.FileId == fileId);
        }

        public bool ContainsFileId(string fileId)
        {
            // Reuses the linear lookup, so a stored file whose FileId is null also matches a null
            // argument.
            return GetByFileId(fileId) != null;
        }

        public void Clear()
        {
            _attachedFiles.Clear();
        }
    }

    public class AttachedFile
    {
        /// <summary>
        /// Leaves UploadedId at 0 and ManageUploadId at null.
        /// </summary>
        public AttachedFile(string fileId, string path) : this(fileId, path, 0, null)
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
