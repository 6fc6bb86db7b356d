/*
 * Turns a DataProcessResult into a stream of its text positioned at the start. The constructor
 * rejects any other result type. The stored callback and communications are not used here.
 */
using System;
using System.IO;
using CefSharp;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public class DataProcessResultHandler : ProcessResultHandler
    {
        private DataProcessResult _dataProcessResult;

        public DataProcessResultHandler(ProcessResult result, ICallback callback, ICommunications communications) : base(result, callback, communications)
        {
            if (!(result is DataProcessResult))
            {
                throw new ArgumentException("ProcessResult with incorrect type!");
            }

            _dataProcessResult = (DataProcessResult)result;
        }

        public override Stream Proceed()
        {
            Stream stream = GenerateStreamFromString(_dataProcessResult.Data);

            stream.Position = 0L;
                return stream;
        }

        private Stream GenerateStreamFromString(string s)
        {
            // The writer is left undisposed so the stream stays open. A null Data writes nothing
            // and gives an empty stream.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0L;
            return stream;
        }
    }
}
