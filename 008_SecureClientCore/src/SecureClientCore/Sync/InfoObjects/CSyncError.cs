/*
 * Carries a sync failure's code, message, key code, sync id and optional exception, and writes it
 * to the critical error log as soon as it is built. Each shorter constructor chains into the
 * five-argument one. Those constructors fill in -1 for the code and sync id, an empty string for
 * the message and key code, and null for the exception.
 */
using System;
using SecureClient.Common;
using SecureClientCore.Logging;

namespace SecureClientCore.Sync.InfoObjects
{
    public class CSyncError
    {
        private const int DEFAULT_ERRORCODE = -1;
        private const string DEFAULT_MESSAGE = "";
        private const string DEFAULT_KEYCODE = "";
        private const int DEFAULT_SYNCID = -1;
        private const Exception DEFAULT_EXCEPTION = null;

        public int ErrorCode;

        public string Message;

        public string KeyCode;

        public int SyncId;

        public Exception RealException;

        public CSyncError()
            : this(DEFAULT_ERRORCODE, DEFAULT_MESSAGE)
        {
        }

        public CSyncError(int errorCode, string message)
            : this(errorCode, message, DEFAULT_KEYCODE)
        {
        }

        public CSyncError(int errorCode, string message, string keyCode)
            : this(errorCode, message, keyCode, DEFAULT_EXCEPTION, DEFAULT_SYNCID)
        {
        }

        public CSyncError(int errorCode, string message, int syncId)
            : this(errorCode, message, DEFAULT_KEYCODE, DEFAULT_EXCEPTION, syncId)
        {
        }

        public CSyncError(int errorCode, string message, string keyCode, Exception realException)
            : this(errorCode, message, keyCode, realException, DEFAULT_SYNCID)
        {
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so Logger is ready when the
        /// five-argument constructor logs.
        /// </summary>
        public ILogger Logger = SecureClientCore.Logging.Logger.GetInstance();

        public CSyncError(int errorCode, string message, string keyCode, Exception realException, int syncId)
        {
            ErrorCode = errorCode;
            Message = message;
            KeyCode = keyCode;
            RealException = realException;
            SyncId = syncId;
            // Each instance logs once at creation, even if it is never thrown or stored.
            Logger.LogCriticalError(ToString(), Functions.GetExecutingMethodName(), Functions.GetExecutingClassName(), Functions.GetExecutingLineNumber());
        }

        public override string ToString()
        {
            // The raw number comes first and the EErrorCodes name follows in brackets; a number
            // with no defined member shows twice. The exception part is its message and stack
            // trace, or empty when there is none.
            return string.Format("errorCode: {1} ({0}) \n message: {2} \n keyCode: {3} \n syncId: {4} \n exceptionMessage: {5}", (EErrorCodes)ErrorCode, ErrorCode, Message, KeyCode, SyncId, RealException != DEFAULT_EXCEPTION ? string.Format("{0} - STACKTRACE: {1}", RealException.Message, RealException.StackTrace) : "");
        }
    }
}
