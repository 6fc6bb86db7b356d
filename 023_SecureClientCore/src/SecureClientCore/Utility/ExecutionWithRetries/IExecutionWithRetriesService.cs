/*
 * Runs calls with retries. The defaults are const values from ExecutionWithRetriesConstants, which
 * C# copies into each caller at compile time, so changing them needs callers rebuilt; one overload
 * lets the call rewrite the caller's docIdXml through a ref argument.
 */
using System;
using SecureClientCore.Utility;
using static SecureClientCore.Utility.ExecutionWithRetries.ExecutionWithRetriesConstants;

namespace SecureClientCore.Utility.ExecutionWithRetries
{
    public interface IExecutionWithRetriesService
    {
        T ExecuteMethod<T>(Func<int, T> method, Action finallyAction = null, int retryCount = RetryCount,
            int retryTimeout = RetryTimeout, ExecutionLogDetails executionLogDetails = null);

        T ExecuteMethod<T>(FuncFirstInputSecondByRef<int, string, T> method, ref string docIdXml,
            Action finallyAction = null, int retryCount = RetryCount, int retryTimeout = RetryTimeout,
            ExecutionLogDetails executionLogDetails = null);

        T ExecuteIfConnected<T>(Func<T> method, EErrorCodes errorCode, int retryCount = RetryCountForConnectionCheck);
    }
}
