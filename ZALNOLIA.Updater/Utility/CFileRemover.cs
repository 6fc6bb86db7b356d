using System;
using System.Collections.Generic;
using System.IO;
using ZALNOLIA.Utilities.Logging;

namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// Removes the files and directories that an update's deletion script lists, one path per line,
    /// relative to the directory of the system being updated. No script means nothing to delete.
    /// </summary>
    public class CFileRemover
    {
        private readonly string _systemPath;
        private readonly List<string> _entries = new List<string>();
        private readonly List<string> _errors = new List<string>();

        public CFileRemover(string deletionScriptPath, string systemPath)
        {
            _systemPath = CHardDiskStorage.AddSlashToDirectoryPath(systemPath);

            if (!File.Exists(deletionScriptPath))
            {
                CLog.WriteDebug("No file deletion script: " + deletionScriptPath);
                return;
            }

            try
            {
                foreach (string line in File.ReadAllLines(deletionScriptPath))
                {
                    string entry = line.Trim();
                    if (entry.Length > 0)
                        _entries.Add(entry);
                }
            }
            catch (Exception e)
            {
                throw new CUpdateException("Could not read the file deletion script " + deletionScriptPath, e);
            }
        }

        public bool AreFilesToDelete
        {
            get { return _entries.Count > 0; }
        }

        /// <summary>
        /// Deletes every listed entry that exists; returns false when any could not be deleted.
        /// </summary>
        public bool RemoveFiles()
        {
            _errors.Clear();
            foreach (string entry in _entries)
            {
                string path = _systemPath + entry.TrimStart('\\', '/');
                try
                {
                    if (Directory.Exists(path))
                    {
                        CLog.WriteDebug("Deleting directory: " + path);
                        Directory.Delete(path, true);
                    }
                    else if (File.Exists(path))
                    {
                        CLog.WriteDebug("Deleting file: " + path);
                        File.Delete(path);
                    }
                }
                catch (Exception e)
                {
                    _errors.Add("Could not delete " + path + ": " + e.Message);
                }
            }

            return _errors.Count == 0;
        }

        public string[] GetListOfErrors()
        {
            return _errors.ToArray();
        }
    }
}
