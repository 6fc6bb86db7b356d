using System;
using System.Linq;
using System.Threading;
using SecureClientCore.Logging;
using static SecureClientCore.Utility.ExecutionWithRetries.ExecutionWithRetriesConstants;

namespace SecureClientCore.Utility.ExecutionWithRetries
{
    /// <summary>
    /// Runs a call again when it throws, up to retryCount attempts with retryTimeout milliseconds between them;
    /// the last failure is thrown to the caller. The attempt number (from 1) is passed to the call.
    /// </summary>
    public sealed class ExecutionWithRetriesService : IExecutionWithRetriesService
    {
        private static readonly Lazy<ExecutionWithRetriesService> m_instance =
            new Lazy<ExecutionWithRetriesService>(() => new ExecutionWithRetriesService());

        public static ExecutionWithRetriesService Instance => m_instance.Value;

        public T ExecuteMethod<T>(Func<int, T> method, Action finallyAction = null, int retryCount = RetryCount,
            int retryTimeout = RetryTimeout, ExecutionLogDetails executionLogDetails = null)
        {
            var dummy = string.Empty;
            return ExecuteMethod((int attempt, ref string unused) => method(attempt), ref dummy, finallyAction,
                retryCount, retryTimeout, executionLogDetails);
        }

        public T ExecuteMethod<T>(FuncFirstInputSecondByRef<int, string, T> method, ref string docIdXml,
            Action finallyAction = null, int retryCount = RetryCount, int retryTimeout = RetryTimeout,
            ExecutionLogDetails executionLogDetails = null)
        {
            var methodName = executionLogDetails?.LoggingMethodName ?? nameof(ExecuteMethod);
            try
            {
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        if (executionLogDetails?.LoggingTemplate != null)
                        {
                            var args = new object[] { attempt }.Concat(executionLogDetails.LoggingArgs ?? new object[0]).ToArray();
                            Logger.GetInstance().LogDebugEvent(string.Format(executionLogDetails.LoggingTemplate, args), nameof(ExecutionWithRetriesService), methodName);
                        }
                        return method(attempt, ref docIdXml);
                    }
                    catch (Exception ex) when (attempt < retryCount)
                    {
                        Logger.GetInstance().LogWarning(
                            $"Attempt {attempt} of {retryCount} failed: {ex.Message}", nameof(ExecutionWithRetriesService), methodName);
                        Thread.Sleep(retryTimeout);
                    }
                }
            }
            finally
            {
                finallyAction?.Invoke();
            }
        }

        public T ExecuteIfConnected<T>(Func<T> method, EErrorCodes errorCode, int retryCount = RetryCountForConnectionCheck)
        {
            var connection = CConnection.GetInstance();
            for (var attempt = 0; attempt < retryCount; attempt++)
            {
                if (connection.IsConnected || connection.QuicklyCheckForServerConnectionOnce())
                {
                    return method();
                }
            }

            throw new CCoreException(errorCode);
        }
    }
}
