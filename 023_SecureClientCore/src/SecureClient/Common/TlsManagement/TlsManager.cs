/*
 * Switches the process-wide ServicePointManager protocol to TLS 1.2 when asked with the matching
 * version string, and reports the outcome in a TLSResult. The protocol in force before the call is
 * captured first. It is reported as TLSVersion when an unknown version is given or an exception
 * occurs. Exceptions are never rethrown: each is stored on the result and logged as an error, and
 * every call then logs an event when a logger is present.
 */
namespace SecureClient.Common.TlsManagement;

using System;
using System.Globalization;
using System.Net;
using System.Text;

public class TlsManager
{
    private readonly ILogger _logger;
    private readonly string _callingApp;

    /// <summary>
    /// The logger may be null, in which case both log helpers write nothing; callingApp prefixes
    /// each logged message.
    /// </summary>
    public TlsManager(ILogger logger, string callingApp)
    {
        _logger = logger;
        _callingApp = callingApp;
    }

    /// <summary>
    /// Set the TLS version to use
    /// </summary>
    /// important thing to remember is that there is a .Net Frameowk ServicePointManager override and we do not want to modify that.
    /// If we do, and do not set it back before our return statement, then we may negatively impact other .Net Framework assemblies that exist in this application.
    /// Since there is a security fix for TLS, we will update this on a case-by-case basis.
    public TLSResult SetTlsVersion(string tlsVersion)
    {
        var result = new TLSResult { AttemptedToSetToVersion = tlsVersion };

        // Captured before the try so that both catch blocks can report the protocol that was in
        // force before the failed attempt.
        var lastKnownGoodTlsVersion = ServicePointManager.SecurityProtocol;
        try
        {
            if (!string.IsNullOrEmpty(tlsVersion))
            {
                // Only an exact, case-sensitive match with the Tls12 constant is accepted; any
                // other string, even one that differs only in case, takes the else branch.
                if (tlsVersion == SecurityProtocolTlsVersions.Tls12)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    result.SetSuccessfully = true;
                    result.TLSVersion = SecurityProtocolType.Tls12;
                }
                else
                {
                    result.SetSuccessfully = false;
                    result.ResultMessage = string.Format(CultureInfo.CurrentCulture, Strings.Resources.IncorrectTLSVersionProvided, tlsVersion);
                    result.TLSVersion = lastKnownGoodTlsVersion;
                }
            }
            else
            {
                // Null or empty input changes nothing and leaves ResultMessage and TLSVersion at
                // their defaults.
                result.SetSuccessfully = false;
            }
        }

        catch (NotSupportedException nse)
        {
            // This more specific handler has to come before the general Exception catch, as C#
            // requires.
            result.SetSuccessfully = false;
            result.NotSupportedException = nse;
            result.ResultMessage = Strings.Resources.TLSVersionProvidedIsNotSupportedByDotNet;
            result.TLSVersion = lastKnownGoodTlsVersion;
            LogErrorWhenSettingTls(result, true);
        }
        catch (Exception ex)
        {
            result.SetSuccessfully = false;
            result.Exception = ex;
            result.ResultMessage = Strings.Resources.UnknownReasonForFailureWhenSettingTLSVersion;
            result.TLSVersion = lastKnownGoodTlsVersion;
            LogErrorWhenSettingTls(result, false);
        }
        LogEventWhenSettingTls(result);
        return result;
    }

    /// <summary>
    /// Builds a multi-line error from the caller name with a fixed message, the kind of exception,
    /// the requested version, and then the exception's message and stack trace. The flag selects
    /// which exception property is read, so it must match the one set on result.
    /// </summary>
    private void LogErrorWhenSettingTls(TLSResult result, bool wasNotSupportedExceptionEncoutered = true)
    {
        var errorToLog = new StringBuilder();
        errorToLog.AppendLine(_callingApp + Strings.Resources.TLS12NotSupportedMesssage);
        errorToLog.Append(wasNotSupportedExceptionEncoutered ? Strings.Resources.NotSupportedExceptionWasReceived: Strings.Resources.ExceptionWasReceived);
        errorToLog.Append(Strings.Resources.WhenAttemptingToSetTLSTo);
        errorToLog.Append(result.AttemptedToSetToVersion);
        errorToLog.AppendLine(".");
        errorToLog.AppendLine(wasNotSupportedExceptionEncoutered ? result.NotSupportedException.Message : result.Exception.Message);
        errorToLog.AppendLine(wasNotSupportedExceptionEncoutered ? result.NotSupportedException.StackTrace : result.Exception.StackTrace);
        var errorToLogStr = errorToLog.ToString();
        if (_logger is not null)
        {
            _logger.LogError(errorToLogStr, Strings.Resources.Issues, Strings.Resources.TlsVersion, SharedGlobalConstants.InformationEventID);
        }
    }

    private void LogEventWhenSettingTls(TLSResult result )
    {
        if (_logger is not null)
        {
            // The result is a message such as "App - text", where App is the calling application's
            // name.
            _logger.LogEvent($"{_callingApp} - {result.ResultMessage}", Strings.Resources.DiagnosticLogging, Strings.Resources.TlsVersion, SharedGlobalConstants.InformationEventID);
        }
    }
}
