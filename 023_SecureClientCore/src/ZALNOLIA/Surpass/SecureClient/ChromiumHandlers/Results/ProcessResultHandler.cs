/*
 * The base for strategies that act on a ProcessResult. The result, callback and communications are
 * fixed at construction. Proceed returns the stream to send, or null when the strategy produces no
 * body.
 */
using System.IO;
using CefSharp;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public abstract class ProcessResultHandler
    {
        protected ProcessResultHandler(ProcessResult result, ICallback callback, ICommunications communications)
        {
            Result = result;
            Callback = callback;
            Communications = communications;
        }

        protected ProcessResult Result { get; private set; }

        protected ICallback Callback { get; private set; }

        protected ICommunications Communications { get; private set; }

        public abstract Stream Proceed();
    }
}
