namespace SecureClient.Common.TlsManagement.Strings;

/// <summary>
/// The texts TlsManager reports and logs.
/// </summary>
internal static class Resources
{
    internal static string IncorrectTLSVersionProvided => "Incorrect TLS version provided: {0}";

    internal static string TLSVersionProvidedIsNotSupportedByDotNet => "The TLS version provided is not supported by the .NET Framework.";

    internal static string UnknownReasonForFailureWhenSettingTLSVersion => "The TLS version could not be set for an unknown reason.";

    internal static string TLS12NotSupportedMesssage => " could not set TLS 1.2.";

    internal static string NotSupportedExceptionWasReceived => "A NotSupportedException was received";

    internal static string ExceptionWasReceived => "An exception was received";

    internal static string WhenAttemptingToSetTLSTo => " when attempting to set TLS to ";

    internal static string Issues => "Issues";

    internal static string TlsVersion => "TLS Version";

    internal static string DiagnosticLogging => "Diagnostic Logging";
}
