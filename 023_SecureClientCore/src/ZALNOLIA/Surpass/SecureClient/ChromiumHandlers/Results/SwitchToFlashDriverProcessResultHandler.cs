/*
 * Acts on a SwitchToFlashDriverProcessResult by cancelling the pending request callback and then
 * passing the keycode and response document to Communications.SwitchToFlashDriver. It returns
 * null, so no response body is produced.
 */
using System;
using System.IO;
using CefSharp;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public class SwitchToFlashDriverProcessResultHandler : ProcessResultHandler
    {
        private SwitchToFlashDriverProcessResult _switchToFlashDriverProcessResult;

        public SwitchToFlashDriverProcessResultHandler(ProcessResult result, ICallback callback, ICommunications communications) : base(result, callback, communications)
        {
            if (!(result is SwitchToFlashDriverProcessResult))
            {
                throw new ArgumentException("ProcessResult with incorrect type!");
            }

            _switchToFlashDriverProcessResult = (SwitchToFlashDriverProcessResult)result;
        }

        public override Stream Proceed()
        {
            // The cancel comes first, so the request is already ended even if SwitchToFlashDriver
            // throws.
            Callback.Cancel();

            Communications.SwitchToFlashDriver(_switchToFlashDriverProcessResult.Keycode, _switchToFlashDriverProcessResult.ResponseDocument);

            return null;
        }
    }
}
