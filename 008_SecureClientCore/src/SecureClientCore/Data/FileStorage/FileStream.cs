/*
 * Adapts a System.IO.FileStream to IFileStream, exposing only write, flush and dispose and passing
 * each call straight to the wrapped stream, which this wrapper disposes.
 */
using System;


namespace SecureClientCore.Data.FileStorage
{
    class FileStream : IFileStream
    {
        private readonly System.IO.FileStream _realStream;

        public FileStream(System.IO.FileStream fileStream)
        {
            _realStream = fileStream;
        }

        public void Dispose()
        {
            _realStream.Dispose();
        }

        public void Flush()
        {
            _realStream.Flush();
        }

        public void Write(Byte[] array, int offset, int count)
        {
            _realStream.Write(array, offset, count);
        }
    }
}
