/*
 * Picks a handler from the runtime type of the result. SwitchToFlashDriverProcessResult is tested
 * first, then DataProcessResult. Any other type, including null, for which both 'is' tests fail,
 * throws ArgumentException.
 */
using System;
using CefSharp;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public static class ProcessResultHandlerFactory
    {
        public static ProcessResultHandler CreateProcessResultHandler(ProcessResult processResult, ICallback callback, ICommunications communications)
        {
            if (processResult is SwitchToFlashDriverProcessResult)
            {
                return new SwitchToFlashDriverProcessResultHandler(processResult, callback, communications);
            }

            if (processResult is DataProcessResult)
            {
                return new DataProcessResultHandler(processResult, callback, communications);
            }

            throw new ArgumentException("Strategy for processing process result not specified");
        }
    }
}
