using System;

namespace SecureClientCore.Data.FileStorage {
    /// <summary>
    /// Storage interface
    /// </summary>
    public interface IStorage {
        /// <summary>
        /// Check directory existance
        /// </summary>
        bool DirectoryExists(string path);

        /// <summary>
        /// Delete directory
        /// </summary>
        void DeleteDirectory(string path);

        /// <summary>
        /// Overload with an explicit recursive choice. The one-argument form states no recursion
        /// behaviour, so callers that need contents removed should use this one.
        /// </summary>
        void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// Create directory
        /// </summary>
        void CreateDirectory(string path);

        /// <summary>
        /// Create directory with log file
        /// </summary>
        void CreateDirectoryWithLogging(string path);

        /// <summary>
        /// Create text file
        /// </summary>
        IFileStream CreateFile(string path);

        /// <summary>
        /// Get files list in the directory
        /// </summary>
        IFileInfo[] GetFiles(string path);

        /// <summary>
        /// Check file existance
        /// </summary>
        bool FileExists(string path);

        /// <summary>
        /// Check existance of a style profile file for a specific style version
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="itemBankStyleProfileId">Style Id</param>
        /// <param name="itemBankStyleProfileVersion">Style version</param>
        /// <returns>True if exists, false if doesn't exist</returns>
        bool StyleProfileExists(string path, int itemBankStyleProfileId, int itemBankStyleProfileVersion);

        /// <summary>
        /// Delete file
        /// </summary>
        void DeleteFile(string path);

        /// <summary>
        /// Delete file if it exists
        /// </summary>
        void DeleteFileIfExists(string path);

        /// <summary>
        /// Generate file name
        /// </summary>
        string GenerateFilename();

        /// <summary>
        /// Read bytes from file
        /// </summary>
        byte[] ReadAllBytes(string filePath);

        /// <summary>
        /// Write bytes to file
        /// </summary>
        void WriteAllBytes(string filePath, byte[] stream);

        /// <summary>
        /// Write text to file
        /// </summary>
        void WriteAllText(string filePath, string text);

        /// <summary>
        /// Unpack item
        /// </summary>
        void UnpackItem(string itemId, string zipPath, string targetDirectory);

        /// <summary>
        /// Pack item
        /// </summary>
        /// <returns>Byte array with zip-archive or <c>null</c> if failed to unpack</returns>
        byte[] PackItem(string itemId, string sourceDirectory);

        /// <summary>
        /// Delete expired items directories
        /// </summary>
        void CleanItemDirectory(string itemsRoot);

        /// <summary>
        /// Read text from a file
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File text</returns>
        string ReadAllText(string filePath);
    }
}
