/*
 * Records a sync failure with its code, message, key code, sync id and underlying exception, and
 * logs it as a critical error as soon as it is built. Each shorter constructor fills missing
 * values with defaults (-1 for numbers, empty text, no exception) and passes them on to the
 * five-argument constructor, so each instance logs exactly once.
 */
using SecureClient.Common;
using SecureClientCore.Logging;
using System;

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

        public CSyncError() : this(DEFAULT_ERRORCODE, DEFAULT_MESSAGE)
        {
        }

        public CSyncError(int errorCode, string message) : this(errorCode, message, DEFAULT_KEYCODE)
        {
        }

        public CSyncError(int errorCode, string message, string keyCode) : this(errorCode, message, keyCode,
            DEFAULT_EXCEPTION, DEFAULT_SYNCID)
        {
        }

        public CSyncError(int errorCode, string message, int syncId) : this(errorCode, message, DEFAULT_KEYCODE,
            DEFAULT_EXCEPTION, syncId)
        {
        }

        public CSyncError(int errorCode, string message, string keyCode, Exception realException) : this(errorCode,
            message, keyCode, realException, DEFAULT_SYNCID)
        {
        }

        /// <summary>
        /// This initializer runs before the five-argument constructor's body, so Logger is ready
        /// when that body logs.
        /// </summary>
        public ILogger Logger = SecureClientCore.Logging.Logger.GetInstance();

        public CSyncError(int errorCode, string message, string keyCode, Exception realException, int syncId)
        {
            ErrorCode = errorCode;
            Message = message;
            KeyCode = keyCode;
            RealException = realException;
            SyncId = syncId;
            Logger.LogCriticalError(ToString(), "SYNC TOTAL FAILURE", SecureClientCore.Logging.Logger.EX_SYNC_TOTAL_FAILURE);
        }

        public override string ToString()
        {
            var innerException = "No inner exception.";
            if (RealException != null)
            {
                innerException = $"{RealException.Message} : {RealException.StackTrace}";
            }

            // The code is printed both as an EErrorCodes value and as a plain number, with lines
            // split by CR LF; when there is no exception, the last line says so.
            return string.Format(
                "Sync Error: {0} [{1}]\r\nMessage: {2}\r\nKeyCode: {3}\r\nSync ID: {4}\r\nInner Exception: {5}",
                (EErrorCodes)ErrorCode,
                ErrorCode,
                Message,
                KeyCode,
                SyncId,
                innerException);
        }
    }
}
