using ZALNOLIA.Utilities.Logging;
using System;
using System.Globalization;
using System.IO;

namespace ZALNOLIA.Updater.Utility
{
    public class CHardDiskStorage : IStorage
    {
        private static readonly Random RandomGenerator = new Random();

        /// <summary>
        ///     This is the location of the update storage directory.
        /// </summary>
        private readonly string _storageDirectoryPath;

        /// <summary>
        ///     Constructor that takes the update storage directory.
        /// </summary>
        /// <param name="storageDirectoryPath"> The update storage directory. </param>
        public CHardDiskStorage(string storageDirectoryPath)
        {
            if (storageDirectoryPath == null)
                throw new ArgumentNullException("storageDirectoryPath");

            if (storageDirectoryPath == string.Empty)
                throw new ArgumentException("storageDirectoryPath can't be empty");

            storageDirectoryPath = AddSlashToDirectoryPath(storageDirectoryPath);
            if (!Directory.Exists(storageDirectoryPath))
            {
                try
                {
                    Directory.CreateDirectory(storageDirectoryPath);
                }
                catch (Exception e)
                {
                    throw new ArgumentException("Error creating store for updates", e);
                }
            }
            CLog.WriteDebug("Hard disk storage directory set to: " + storageDirectoryPath);
            _storageDirectoryPath = storageDirectoryPath;
        }

        public static void MarkUpdateDirectoryWithCompletionFlag(string updateDirectoryPath, string flagFileName)
        {
            updateDirectoryPath = AddSlashToDirectoryPath(updateDirectoryPath);
            string flagFile = updateDirectoryPath + flagFileName;
            CLog.WriteDebug("Going to mark: " + flagFile + " as completed");
            if (!Directory.Exists(updateDirectoryPath))
                throw new CUpdateException("No update directory exist to mark as completed, Check with admin");

            try
            {
                File.Create(flagFile).Dispose();
            }
            catch (Exception e)
            {
                throw new CUpdateException("Issue while creating completion flag to update", e);
            }
        }

        public static bool CheckDirectoryExists(string directoryName)
        {
            return Directory.Exists(directoryName);
        }

        public static string AddSlashToDirectoryPath(string path)
        {
            while (!(path.EndsWith(@"/") || path.EndsWith(@"\")))
            {
                if (path.IndexOf('/') != -1)
                    path += @"/";
                else
                    path += @"\";
            }
            return path;
        }

        #region IUpdateStorage Members

        public string StoreByteArray(byte[] bytes, string fileExtension)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            return StoreFile(fileExtension, null, bytes);
        }

        /// <summary>
        ///     Writes the contents of the stream to a file in the update storage directory.
        /// </summary>
        /// <param name="stream"> The update file. </param>
        /// <param name="fileExtension"> The new file name. </param>
        /// <returns> Returns the name of the new file created. </returns>
        public string StoreStream(Stream stream, string fileExtension)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            return StoreFile(fileExtension, stream);
        }

        /// <summary>
        ///     This method deletes the specified file from the storage directory.
        /// </summary>
        /// <param name="filename"> The filename (including extension) to be deleted. </param>
        public bool DeleteFile(string filename)
        {
            try
            {
                CLog.WriteDebug("Deleteing file: " + _storageDirectoryPath + filename);
                File.Delete(_storageDirectoryPath + filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Retrieves a list of available updates.
        /// </summary>
        /// <returns> An array of available updates. </returns>
        public decimal[] GetListOfAvailableUpdates()
        {
            var output = new System.Collections.Generic.List<decimal>();
            var dir = new DirectoryInfo(_storageDirectoryPath);
            CLog.WriteDebug("Getting list of available updates from " + _storageDirectoryPath);
            var mylist = dir.GetDirectories();
            foreach (DirectoryInfo myDir in mylist)
            {
                try
                {
                    decimal version = decimal.Parse(myDir.Name, NumberStyles.Float, CultureInfo.InvariantCulture);                    
                    CLog.WriteDebug("---------------------ADDING VERSIONS TEST account:" + version.ToString());
                    output.Add(version);
                }
                catch (Exception e)
                {
                    CLog.WriteError("Issue while parsing version: ", e);
                }
            }
            output.Sort();
            return output.ToArray();
        }

        public bool DecompressFile(ICompression decompressor, string filename)
        {
            CLog.WriteDebug("Decompressing Zip File: " + _storageDirectoryPath + filename);
            return decompressor.DecompressFile(_storageDirectoryPath + filename);
        }

        #endregion Methods

        #region Private methods

        private (string randomName, string randomNameWithDir) GenerateRandomFileName(string extension)
        {
            string fileNameResultExt = GenerateRandomFileNameInternal(extension);
            while (File.Exists(fileNameResultExt))
            {
                fileNameResultExt = GenerateRandomFileNameInternal(extension);
            }
            var finalFileNamePath = Path.Combine(_storageDirectoryPath, fileNameResultExt);
            return (fileNameResultExt, finalFileNamePath);
        }

        private string GenerateRandomFileNameInternal(string extension)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}.{2}",
                DateTime.Now.ToString("yyyyMMdd_HHmmss"), RandomGenerator.Next(2000), extension);
        }

        /// <summary>
        ///     Given a file extension and the stream of the file contents, creates a new file and writes the stream contents to
        ///     it.
        /// </summary>
        /// <param name="fileExtension"> The extension of the new file; use null if full file name is given </param>
        /// <param name="stream"> The contents of the file. Can be null and byte array is passed instead </param>
        /// <param name="byteArray"> Byte array is use to save a file to hard disk. Can be null and stream is passed instead </param>
        /// <returns> The name of the new file created. </returns>
        private string StoreFile(string fileExtension, Stream stream = null, byte[] byteArray = null)
        {
            // Generate a unique file name.
            (string randomName, string randomNameWithDir) fileName = GenerateRandomFileName(fileExtension);
            CLog.WriteDebug("Generated random file name for extension: " + fileExtension); 
            string filenameResult = fileName.randomNameWithDir;
            CLog.WriteDebug("Asked to save file to hard disk at:   filenameResult: " + filenameResult);
            try
            {
                // If stream is passed
                if (stream != null)
                {
                    WriteStreamToFile(stream, filenameResult);
                }
                // If byte is passed
                if (byteArray != null)
                {
                    WriteByteArrayToFile(byteArray, filenameResult);
                }
                // Return the name of the file that we just created.
                return (fileName.randomName);
            }
            catch (Exception e)
            {
                CLog.WriteError("Issue while storing file: " + e.Message);
                throw new CUpdateException("Issue while storing file to hard disk", e);
            }
        }

        private void WriteByteArrayToFile(byte[] bytes, string filename)
        {
            // Open a stream to the file we'll be writing to.
            using (FileStream fileStream = File.Open(filename, FileMode.CreateNew))
            {
                // Write the stream contents to the file.
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        ///     Writes the contents of a stream to the specified file.
        /// </summary>
        private void WriteStreamToFile(Stream stream, string filename)
        {
            // Open a stream to the file we'll be writing to.
            using (FileStream fileStream = File.Open(filename, FileMode.CreateNew))
            {
                // Write the stream contents to the file.
                stream.CopyTo(fileStream);
            }
            CLog.WriteDebug("File copied to hard disk: " + filename);
        }

        #endregion
    }
}
