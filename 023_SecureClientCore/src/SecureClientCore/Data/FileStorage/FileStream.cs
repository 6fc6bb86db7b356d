using System.IO;

namespace SecureClientCore.Data.FileStorage
{
    /// <summary>
    /// Wraps a System.IO.FileStream and therefore also provides a way to test code with uses this interface.
    /// </summary>
    internal class FileStream : IFileStream
    {
        #region Fields

        /// <summary>
        /// This wrapper owns the wrapped stream, and disposing the wrapper closes the file.
        /// </summary>
        private readonly System.IO.FileStream _realStream;

        #endregion

        #region Methods

        /// <summary>
        /// Construct a wrapper around an existing System.IO.FileStream object.
        /// </summary>
        /// <param name="realStream"> The existing System.IO.FileStream object to be wrapped. </param>
        public FileStream(System.IO.FileStream realStream)
        {
            _realStream = realStream;
        }

        /// <summary>
        /// Release all resources and close the stream.
        /// </summary>
        public void Dispose()
        {
            // After this call, Flush and Write throw ObjectDisposedException from the wrapped
            // stream.
            _realStream.Dispose();
        }

        /// <summary>
        /// Write all buffered data to the underlying file.
        /// </summary>
        public void Flush()
        {
            // This pushes the stream's buffer to the operating system, which may still hold the
            // data before it reaches the disk.
            _realStream.Flush();
        }

        /// <summary>
        /// Write a sequence of bytes to this stream.
        /// </summary>
        /// <param name="buffer">The bytes to write.</param>
        /// <param name="offset">The offset of the first byte to write.</param>
        /// <param name="count">The number of bytes to write.</param>
        public void Write(byte[] buffer, int offset, int count)
        {
            _realStream.Write(buffer, offset, count);
        }
        #endregion
    }
}
