using System;

namespace SecureClientCore.Data.FileStorage {
    /// <summary>
    /// Stream for file reading/writing
    /// </summary>
    public interface IFileStream : IDisposable {
        /// <summary>
        /// Write data to the file
        /// </summary>
        void Write(byte[] data, int start, int length);

        /// <summary>
        /// Flush the stream
        /// </summary>
        void Flush();
    }
}
