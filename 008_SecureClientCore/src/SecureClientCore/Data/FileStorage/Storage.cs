/*
 * Implements IStorage over the local file system. Most members are thin wrappers around File and
 * Directory. The rest clean up directories, list files recursively, check a style profile XML
 * file, and pack and unpack item folders with SharpZipLib's FastZip. Zip IO failures are logged as
 * critical and become CCoreException with ConfigurationError, while cleanup and style profile
 * failures are logged and swallowed. No state is kept between calls.
 */
using ICSharpCode.SharpZipLib.Zip;
using SecureClientCore.Utility;
using System;
using System.IO;

namespace SecureClientCore.Data.FileStorage
{
    public class Storage : IStorage
    {
        /// <summary>
        /// Depth-first cleanup: files in this folder are deleted unless reported locked for write,
        /// subfolders are cleared the same way, and then the folder itself is removed
        /// non-recursively. A skipped locked file leaves the folder non-empty, so the final
        /// Directory.Delete throws IOException, which CleanItemDirectory catches.
        /// </summary>
        public static void DeleteContents(string targetDir)
        {
            string[] dirs = Directory.GetDirectories(targetDir);

            DirectoryInfo dirInfo = new DirectoryInfo(targetDir);
            System.IO.FileInfo[] allFiles = dirInfo.GetFiles();
            foreach (var file in allFiles)
            {
                if (!file.IsFileLockedForWrite())
                    file.Delete();
            }

            foreach (string dir in dirs)
            {
                DeleteContents(dir);
            }

            Directory.Delete(targetDir, false);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void DeleteDirectory(string path)
        {
            Directory.Delete(path);
        }

        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Logs only when the folder is missing. CreateDirectory does nothing for an existing
        /// folder, so repeated calls just skip the log.
        /// </summary>
        public void CreateDirectoryWithLogging(string path)
        {
            if (!DirectoryExists(path))
            {
				SecureClientCore.Logging.Logger.GetInstance().LogDebugEvent("Creating folder in Start Page WebUtility: " + path, GetType().Name, nameof(CreateDirectoryWithLogging));
            }

            CreateDirectory(path);
        }

        /// <summary>
        /// File.Create truncates an existing file. The returned wrapper owns the open handle, so
        /// the caller must dispose it to release the file.
        /// </summary>
        public IFileStream CreateFile(string path)
        {
            return new FileStream(File.Create(path));
        }

        /// <summary>
        /// Lists files in path and in every subfolder that match Constants.ALL_FILES, copying only
        /// the full path and extension into the FileInfo wrappers.
        /// </summary>
        public IFileInfo[] GetFiles(string path)
        {
            return Array.ConvertAll(
                        new DirectoryInfo(path).GetFiles(Constants.ALL_FILES, SearchOption.AllDirectories),
                        a => new FileInfo { FullName = a.FullName, Extension = a.Extension });
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Returns true only when the document's root StyleProfile element has Id and Version
        /// attributes equal to both arguments. For example, Id 12 and Version 3 give true for
        /// arguments 12 and 3, and false for 12 and 4. A missing file, bad XML, an absent attribute
        /// or a non-numeric value throws inside the try, is logged, and yields false.
        /// </summary>
        public bool StyleProfileExists(string path, int itemBankStyleProfileId, int itemBankStyleProfileVersion)
        {
            try
            {
                var xdoc = new System.Xml.XmlDocument();
                xdoc.Load(path);
                var rootEl = xdoc.SelectSingleNode("StyleProfile");
                if (rootEl == null || itemBankStyleProfileId != int.Parse(rootEl.Attributes["Id"].Value))
                    return false;

                return itemBankStyleProfileVersion == int.Parse(rootEl.Attributes["Version"].Value);
            }
            catch (System.Exception ex)
            {
                LogException(ex);
                return false;
            }
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public void DeleteFileIfExists(string path)
        {
            if (FileExists(path))
                DeleteFile(path);
        }

        /// <summary>
        /// Returns a new GUID string with no extension, so callers append any suffix they need.
        /// </summary>
        public string GenerateFilename()
        {
            return Guid.NewGuid().ToString();
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public void WriteAllBytes(string filePath, byte[] stream)
        {
            File.WriteAllBytes(filePath, stream);
        }

        public void WriteAllText(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Extracts the whole archive into targetDirectory. Only IOException is caught: it is
        /// logged as critical with the item id and rethrown as CCoreException with
        /// ConfigurationError, so other exceptions reach the caller unchanged.
        /// </summary>
        public void UnpackItem(string itemId, string zipPath, string targetDirectory)
        {
            FastZip zipClass = new FastZip();
            try
            {
                zipClass.ExtractZip(zipPath, targetDirectory, string.Empty);
            }
            catch (IOException e)
            {
                string errormessage = e.Message;
                if (e.InnerException != null)
                    errormessage += e.InnerException.Message;

                Logging.Logger.GetInstance().LogCriticalError(ExceptionMessage.Configuration + itemId + Util.NewLine + errormessage, GetType().Name, nameof(UnpackItem), Constants.IO_EXCEPTION_ERROR_CODE);
                throw new CCoreException(EErrorCodes.ConfigurationError);
            }
        }

        public byte[] PackItem(string itemId, string sourceDirectory)
        {
            byte[] result;
            FastZip zipClass = new FastZip();

            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // Zips sourceDirectory, including subfolders, straight into memory, so the
                    // whole archive is held as one byte array. The IOException path mirrors
                    // UnpackItem but logs under GENERIC_ERROR.
                    zipClass.CreateZip(memoryStream, sourceDirectory, true, null, null);
                    result = memoryStream.ToArray();
                }
            }
            catch (IOException e)
            {
                string errorMessage = e.Message;
                if (e.InnerException != null)
                    errorMessage += e.InnerException.Message;

                Logging.Logger.GetInstance().LogCriticalError(ExceptionMessage.ItemPackageCreation + itemId + Util.NewLine + errorMessage, GetType().Name, nameof(PackItem), Constants.GENERIC_ERROR);
                throw new CCoreException(EErrorCodes.ConfigurationError);
            }

            return result;
        }

        /// <summary>
        /// Removes the items root and everything under it when it exists. Access and IO failures,
        /// including a folder left non-empty by a locked file, are only logged, so the caller
        /// cannot tell a partial cleanup from success.
        /// </summary>
        public void CleanItemDirectory(string itemsRoot)
        {
            try
            {
                if (Directory.Exists(itemsRoot))
                    DeleteContents(itemsRoot);
            }
            catch (UnauthorizedAccessException e)
            {
                LogException(e);
            }
            catch (IOException e)
            {
                LogException(e);
            }
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// Logs as a plain error, not a critical one, under the Storage class name.
        /// </summary>
        private static void LogException(Exception ex)
        {
            Logging.Logger.GetInstance().LogError(ex.Message, nameof(Storage), nameof(LogException), Constants.GENERIC_ERROR);
        }
    }
}
