using System;
using System.IO;
using System.Linq;
using SecureClientCore.Utility;
using ICSharpCode.SharpZipLib.Zip;
using SecureClientCore.Logging;
using SecureClientCore.Exceptions;
using System.Xml;

namespace SecureClientCore.Data.FileStorage
{
    /// <summary>
    /// Manages the Item under the Client thru Files only. No DB records is updated within this class.
    /// </summary>
    public class Storage : IStorage
    {
        /// <summary>
        /// Deletes depth-first and then removes targetDir itself. A failure in any subdirectory
        /// propagates and stops the remaining deletions.
        /// </summary>
        public static void DeleteContents(string targetDir)
        {
            // Get all subdirectories in directory
            String[] subDirs = Directory.GetDirectories(targetDir);

            // Recursive call to delete all sub-directories
            for (var i = 0; i < subDirs.Length; i++)
                DeleteContents(subDirs[i]);

            // Get all files            
            var dirInfo = new DirectoryInfo(targetDir);
            var filesInDir = dirInfo.GetFiles();
            for (var i = 0; i < filesInDir.Length; i++)
            {
                System.IO.FileInfo file = filesInDir[i];
                // A skipped locked file leaves its directory non-empty, so the non-recursive
                // Directory.Delete below throws IOException.
                if (!Extensions.IsFileLockedForWrite(file)) { file.Delete(); } // Do not delete files locked for write       
            }

            // Once all sub-directories & files are deleted, delete given directory
            Directory.Delete(targetDir, false);
        }

        /// <summary>
        /// Checks if a directory exists
        /// </summary>
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);

        }

        /// <summary>
        /// Deletes a directory for the given path.
        /// </summary>
        /// <param name="path">The Path of the directory</param>
        public void DeleteDirectory(string path)
        {
            // This is non-recursive and throws IOException when the directory is not empty.
            Directory.Delete(path);
        }

        /// <summary>
        /// Deletes a directory for the given path.
        /// </summary>
        /// <param name="path">The Path of the directory</param>
        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Create a directory in the given path.
        /// </summary>
        /// <param name="path">The Directory to be created</param>
        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        ///  Create directory at the given path and logs this event
        /// </summary>
        /// <param name="path">The Directory to be created</param>
        public void CreateDirectoryWithLogging(string path)
        {
            // Directory.CreateDirectory already does nothing for an existing directory, so this
            // check only keeps the debug log to real creations.
            if (!(DirectoryExists(path)))
            {
                Logger.GetInstance().LogDebugEvent("Folder: " + path, "MarkingServices", "CreateDirectory");
                CreateDirectory(path);
            }
        }

        /// <summary>
        /// Creates or overwrites a file in the specified path. 
        /// </summary>
        /// <param name="path">The path and name of the file to create</param>
        public IFileStream CreateFile(string path)
        {
            // File.Create truncates an existing file. The caller owns the returned stream and must
            // dispose it to release the file handle.
            return new FileStream(File.Create(path));
        }

        /// <summary>
        /// Get the list of the files under the directory given the pattern.
        /// </summary>
        /// <param name="path">The Directory of the file</param>
        public IFileInfo[] GetFiles(string path)
        {
            // This includes files in all subdirectories, and "*.*" also matches names without an
            // extension. A missing path throws DirectoryNotFoundException.
            var realArray = new DirectoryInfo(path).GetFiles("*.*", SearchOption.AllDirectories);
            var fileInfoArray = Array.ConvertAll(realArray, f => new FileInfo
            {
                FullName = f.FullName,
                Extension = f.Extension
            } as IFileInfo);

            return fileInfoArray;
        }

        /// <summary>
        /// Checks if a file exists from the given directory.
        /// </summary>
        /// <param name="path">The Path of the File</param>
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Read the style Profile xml and checks if its returns style profile id and version
        /// </summary>
        /// <param name="path">The Directory of the File</param>
        /// <param name="itemBankStyleProfileId">The Style Profile ID</param>
        /// <param name="itemBankStyleProfileVersion">The Style Profile Version</param>
        public bool StyleProfileExists(string path, int itemBankStyleProfileId, int itemBankStyleProfileVersion)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                // Evaluated against the document node, this selects only the root element, and
                // only when that element is named CStyle.
                var xmlNode = xmlDoc.SelectSingleNode("*[name()='CStyle']");
                while (xmlNode != null)
                {
                    // A missing ID or Version attribute, or a non-integer value, throws here and
                    // ends in the catch below.
                    if (itemBankStyleProfileId == int.Parse(xmlNode.Attributes["ID"].Value) &&
                        itemBankStyleProfileVersion == int.Parse(xmlNode.Attributes["Version"].Value))
                    {
                        return true;
                    }
                    // A non-element sibling has null Attributes, which also ends in the catch.
                    xmlNode = xmlNode.NextSibling;
                }
                return false;
            }
            catch (Exception exception)
            {
                LogException(exception);
                // Any failure, whether a missing file, malformed XML or a bad attribute, is
                // reported as false, just like "not found".
                return false;
            }
        }

        /// <summary>
        /// Deletes the File under the path.
        /// </summary>
        /// <param name="path">The Directory of the File</param>
        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public void DeleteFileIfExists(string path)
        {
            // File.Delete does not throw for a missing file but does throw for a missing
            // directory. This check avoids both cases.
            if (FileExists(path))
                DeleteFile(path);
        }

        /// <summary>
        /// Generate unique Filename.
        /// </summary>
        public string GenerateFilename()
        {
            // The result is a 36-character hyphenated GUID with no extension.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Read the file given the specified path.
        /// </summary>
        /// <param name="filePath">The Directory of the File</param>
        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// Overrites or creates a file.
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="stream">The Stream to be written in the file</param>
        public void WriteAllBytes(string filePath, byte[] stream)
        {
            File.WriteAllBytes(filePath, stream);
        }

        /// <summary>
        /// Writes a string in the file.
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="text">The string to be written in the file</param>
        public void WriteAllText(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Unpacks a given zip file.
        /// If there are any exceptions occured (IOException, PathTooLongException)
        /// Exceptions are logged and throws a CCoreException.
        /// </summary>
        /// <param name="itemId">The id of the item</param>
        /// <param name="zipPath">the full path to zip file</param>
        public void UnpackItem(string itemId, string zipPath, string targetDirectory)
        {
            // unpack the package
            var zip = new FastZip();
            try
            {
                // An empty filter extracts every entry. Only IOException is wrapped, and other
                // exceptions propagate unchanged.
                zip.ExtractZip(zipPath, targetDirectory, string.Empty);
            }
            catch (IOException ex)
            {
                var exceptionString = ex.Message;

                if (ex.InnerException != null)
                {
                    // The inner message is appended with no separator.
                    exceptionString += ex.InnerException.Message;
                }

                Logger.GetInstance().LogCriticalError(
                    "[UnpackItemZipStream]ItemId: " + itemId + " exceptionString:" + exceptionString,
                    "Item",
                    "UnpackItemZipStream",
                    (int)EErrorCodes.LocalErrorCacheAdaptiveItemFailure
                );
                throw new CCoreException(EErrorCodes.LocalErrorCacheAdaptiveItemFailure);
            }
        }

        /// <summary>
        /// Packs the given item
        /// If there are any exceptions occured (IOException)
        /// Exceptions are logged and throws a CCoreException.
        /// </summary>
        /// <param name="itemId">The item to be packed.</param>
        /// <param name="sourceDirectory">The items source directory</param>
        /// <returns>memoryStream.ToArray();</returns>
        public byte[] PackItem(string itemId, string sourceDirectory)
        {

            // package the item
            try
            {
                var zip = new FastZip();
                var memoryStream = new MemoryStream();
                // Setting recurse to true and both filters to null packs every file under
                // sourceDirectory. The whole archive is held in memory.
                zip.CreateZip(memoryStream, sourceDirectory, true, null, null);
                // ToArray returns a copy of the archive bytes.
                return memoryStream.ToArray();
            }
            catch (IOException ex)
            {
                var exceptionString = ex.Message;

                if (ex.InnerException != null)
                {
                    exceptionString += ex.InnerException.Message;
                }

                Logger.GetInstance().LogCriticalError(
                     "PackItem: [ItemId]" + itemId
                     + " [ExceptionString]"
                     + exceptionString, "Storage",
                     "PackItem",
                     (int)EErrorCodes.LocalErrorPackageItemFile
                 );
                throw new CCoreException(EErrorCodes.LocalErrorPackageItemFile);
            }
        }

        /// <summary>
        /// Catch is the source directory does not exist
        /// </summary>
        /// <param name="itemsRoot">The Directory to be deleted.</param>      
        public void CleanItemDirectory(string itemsRoot)
        {
            try
            {
                // A missing root is a no-op. The root directory itself is removed too, not only
                // its contents.
                if (Directory.Exists(itemsRoot)) { DeleteContents(itemsRoot); }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Errors are only logged, so a partial deletion can remain on disk without the
                // caller knowing.
                LogException(ex);
            }
            catch (IOException ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Read the file given the filePath.
        /// </summary>
        /// <param name="filePath">The file path</param>
        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }
       
        private static void LogException(Exception ex)
        {
            // Every caller's errors are logged under the source "Storage" and the method name
            // "CleanItemDirectory".
            Logger.GetInstance().LogError(ex.Message, "Storage", "CleanItemDirectory");
        }
    }
}
