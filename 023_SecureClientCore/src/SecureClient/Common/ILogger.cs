using System;
using System.Runtime.CompilerServices;

namespace SecureClient.Common
{
    public interface ILogger
    {
        bool LogException(Exception ex, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogException(string message, Exception ex, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogCriticalError(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int ErrorID = 0);

        bool LogError(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogWarning(string warningMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogEvent(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogDebugEvent(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int ErrorID = 0);

        bool LogCriticalErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogErrorInCallingMethod(string errorMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogWarningInCallingMethod(string warningMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        bool LogDebugEventInCallingMethod(string eventMessage, [CallerMemberName] string memberName = "",
                [CallerFilePath] string sourceFilePath = "",
                [CallerLineNumber] int sourceLineNumber = 0);

        // Callers that pass the last source detail as text (a line number or a message written as a string).
        bool LogException(Exception ex, string memberName, string sourceFilePath, object sourceLineNumber);

        bool LogCriticalError(string errorMessage, string memberName, string sourceFilePath, object sourceLineNumber);

        bool LogEvent(string eventMessage, string memberName, string sourceFilePath, object sourceLineNumber);

        bool LogDebugEvent(string eventMessage, string memberName, string sourceFilePath, object sourceLineNumber);

        bool LogInfo(SecureClientCore.Logging.EMessageOrigin origin, string memberName, string eventMessage);
    }
}
