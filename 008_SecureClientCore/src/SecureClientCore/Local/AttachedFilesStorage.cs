/*
 * Keeps attached files in memory in insertion order and finds them by path or by file id with
 * linear searches.
 */
using System.Collections.Generic;
using System.Linq;

namespace SecureClientCore.Local
{
    public class AttachedFilesStorage
    {
        private readonly List<AttachedFile> _attachedFiles = new List<AttachedFile>();

        /// <summary>
        /// There is no duplicate check: a repeated path or id is stored again, and lookups return
        /// the earliest entry.
        /// </summary>
        public void Add(AttachedFile attachedFile)
        {
            _attachedFiles.Add(attachedFile);
        }

        public AttachedFile GetByPath(string fullFilePath)
        {
            // Uses an exact, case-sensitive string comparison and returns null when nothing
            // matches.
            return _attachedFiles.FirstOrDefault(a => a.Path == fullFilePath);
        }

        public AttachedFile GetByFileId(string fileId)
        {
            return _attachedFiles.FirstOrDefault(a => a.FileId == fileId);
        }

        public bool ContainsFileId(string fileId)
        {
            return GetByFileId(fileId) != null;
        }

        public void Clear()
        {
            _attachedFiles.Clear();
        }
    }
}
