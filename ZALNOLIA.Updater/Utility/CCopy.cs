/*
 * Copies the contents of one directory into another, skipping named files and directories at the
 * top level only. The constructor normalizes both paths to end in a separator, checks that both
 * exist, and stores the ignore lists. Copy passes control to CopyDirectoryContents, which filters
 * the top-level entries and then hands each remaining subdirectory to CopyDirectory. CopyDirectory
 * recurses through that subdirectory and copies everything below it without any filtering.
 * PrepareCurrentAppForBackup builds a copier whose source is the application directory and whose
 * destination is an emptied backup temporary directory.
 */
using ZALNOLIA.Updater.Configuration;
using ZALNOLIA.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;

namespace ZALNOLIA.Updater.Utility
{
    /// <summary>
    /// Holds a source path, a destination path and the two ignore lists that every copy reads; each
    /// instance copies one source into one destination.
    /// </summary>
    internal class CCopy
    {
        private string _updateDirectoryPath;
        private string _systemToBeUpdatedPath;
        /// <summary>
        /// Entries are stored lower-cased so they can be matched against lower-cased file names
        /// with Contains.
        /// </summary>
        private StringCollection _filesToIgnore = new StringCollection();
        private StringCollection _directoriesToIgnore = new StringCollection();

        /// <summary>
        /// Throws CUpdateException if either normalized path does not exist, so Copy can assume the
        /// top-level destination is already there.
        /// </summary>
        public CCopy(string updateDirectoryPath, string systemPath, string[] filesToIgnore, string[] directoriesToIgnore)
        {
            _updateDirectoryPath = CHardDiskStorage.AddSlashToDirectoryPath(updateDirectoryPath);
            _systemToBeUpdatedPath = CHardDiskStorage.AddSlashToDirectoryPath(systemPath);

            if (!Directory.Exists(_updateDirectoryPath))
                throw new CUpdateException("Update directory does not exist");
            if (!Directory.Exists(_systemToBeUpdatedPath))
                throw new CUpdateException("System to be updated directory does not exist");

            if (filesToIgnore != null)
            {
                // File names are compared lower-cased, so the names to ignore are lower-cased too.
                foreach (string fileToIgnore in filesToIgnore)
                    _filesToIgnore.Add(fileToIgnore.ToLower(CultureInfo.InvariantCulture));
            }
            if (directoriesToIgnore != null)
            {
                // Directory names are stored as given, because the matching in
                // CopyDirectoryContents ignores case.
                _directoriesToIgnore.AddRange(directoriesToIgnore);
            }

            foreach (string strFile in _filesToIgnore)
            {
                CLog.WriteDebug("File to ignore: " + strFile);
            }
            foreach (string strDir in _directoriesToIgnore)
            {
                CLog.WriteDebug("Directory to ignore: " + strDir);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when any step fails, so callers must check the result.
        /// The updater directory is excluded from the backup.
        /// </summary>
        public static CCopy PrepareCurrentAppForBackup(string currentAppDir)
        {
            try
            {
                CLog.WriteDebug("currentAppDir: " + currentAppDir);
                currentAppDir = CHardDiskStorage.AddSlashToDirectoryPath(currentAppDir);
                CLog.WriteDebug("currentAppDir: " + currentAppDir);

                var dir = new DirectoryInfo(CConstants.BACKUP_DIRECTORY_PATH);
                var backupTempDirectory = new DirectoryInfo(CConstants.BACKUP_TEMP_DIRECTORY_PATH);
                CLog.WriteDebug(dir.FullName + "   " + backupTempDirectory.FullName);
                if (dir.Exists)
                {
				    CLog.WriteDebug("Backup directory exist");
				    if (backupTempDirectory.Exists)
                    {
					    CLog.WriteDebug("Backup temporary directory exist");
					    // The recursive delete clears an earlier backup copy, so old files do not
					    // mix with the new ones. The temporary directory is only checked when the
					    // backup directory already exists.
					    Directory.Delete(backupTempDirectory.FullName, true);
                    }
                        
                    CLog.WriteDebug("Backup directory does exist so create backup temporary directory");
                }
                else
                {
                    CLog.WriteDebug("Backup directory NOT does not exist so create backup directory");
                    Directory.CreateDirectory(dir.FullName);
                }
                
			              
                // CreateDirectory does nothing if the directory exists; after the delete above it
                // recreates the directory empty.
                Directory.CreateDirectory(backupTempDirectory.FullName);
                // In this call the application directory is the source and the backup temporary
                // path is the destination, despite the constructor's parameter names.
                return new CCopy(currentAppDir, CConstants.BACKUP_TEMP_DIRECTORY_PATH, new string[] { }, new string[] { CConstants.UPDATER_DIRECTORY_NAME.ToLower(CultureInfo.InvariantCulture) });
            }
            catch (Exception e)
            {
                CLog.WriteError("Exception while Copy current app", e);
            }
            return null;
        }

        // Useful when passing only directory path as input to copy
        public void Copy()
        {
            CLog.WriteDebug("Copying files: [" + _updateDirectoryPath + " To " + _systemToBeUpdatedPath);
            CopyDirectoryContents(_updateDirectoryPath, _systemToBeUpdatedPath);
        }

        #region Private methods

        /// <summary>
        /// Files from sourcePath go directly into destinationDirectoryPath rather than into a
        /// subfolder. Each kept subdirectory goes into destinationDirectoryPath plus its own name.
        /// </summary>
        private void CopyDirectoryContents(string sourcePath, string destinationDirectoryPath)
        {
            var updatedDirectory = new DirectoryInfo(sourcePath);
            FileInfo[] files = updatedDirectory.GetFiles();
            var filesToCopy = new List<FileInfo>();
            CLog.WriteDebug("Files in directory");
            foreach (FileInfo file in files)
            {
                // Filter out the files to ignore
                if (!_filesToIgnore.Contains(file.Name.ToLower(CultureInfo.InvariantCulture)))
                    filesToCopy.Add(file);
            }
            CLog.WriteDebug("Number of " + filesToCopy.Count.ToString(CultureInfo.InvariantCulture) + " files copied");
            CopyFiles(filesToCopy.ToArray(), destinationDirectoryPath);
            CLog.WriteDebug("-------------------------------------------------");
            // Get the number of folders
            try
            {
                var directories = updatedDirectory.GetDirectories();
                if (directories.Length > 0)
                {
                    foreach (DirectoryInfo directory in directories)
                    {
                        // filter 
                        bool ignoreDirectory = false;
                        foreach (var dir in _directoriesToIgnore)
                        {
                            if (dir.Equals(directory.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                ignoreDirectory = true;
                                break;
                            }
                        }
                        if (!ignoreDirectory)
                        {
                            CLog.WriteDebug("Copying directory: " + directory.Name);
                            CopyDirectory(directory, destinationDirectoryPath);
                        }
                    }
                }
                CLog.WriteDebug("Number of " + directories.Length.ToString() + " directories copied");
            }
            catch (Exception e)
            {
                CLog.WriteDebug("Issue while casting: ", e);
                // Only failures in the directory phase reach this handler. Errors from copying
                // files at the line above propagate without this log entry.
                throw;
            }
        }

        private void CopyFiles(FileInfo[] fileList, string destinationDirectory)
        {
            destinationDirectory = CHardDiskStorage.AddSlashToDirectoryPath(destinationDirectory);
            foreach (FileInfo file in fileList)
            {
                // Existing files with the same name are overwritten. The destination directory
                // must already exist: the constructor checked it for the top level, and
                // CopyDirectory creates it for deeper levels.
                file.CopyTo(destinationDirectory + file.Name, true);
            }
        }

        /// <summary>
        /// No ignore lists are consulted here, so a nested directory with an ignored name is still
        /// copied. For example, source/bin/x/y.dll ends up at dest/bin/x/y.dll.
        /// </summary>
        private void CopyDirectory(DirectoryInfo dir, string parentDestinationDirectory)
        {
            parentDestinationDirectory = CHardDiskStorage.AddSlashToDirectoryPath(parentDestinationDirectory);
            CLog.WriteDebug("Copying directory: " + dir.FullName);
            CLog.WriteDebug("parentDestinationDirectory: " + parentDestinationDirectory);
            // This concatenation depends on the separator that was appended just above.
            string thisDir = parentDestinationDirectory + dir.Name;
            CLog.WriteDebug("thisDir: " + thisDir);
            try
            {
                Directory.CreateDirectory(thisDir);
                FileInfo[] filesList = dir.GetFiles();
                CopyFiles(filesList, thisDir);
                var dirs = dir.GetDirectories();
                if (dirs.Length > 0)
                {
                    foreach (DirectoryInfo dirInfo in dirs)
                    {
                        CopyDirectory(dirInfo, thisDir);
                    }
                }
            }
            catch (Exception e)
            {
                CLog.WriteError("Issue while copying directory: ", e);
                // Every recursion level logs and rethrows, so a failure deep in the tree is logged
                // once per level on its way up.
                throw;
            }
        }

        #endregion
    }
}
