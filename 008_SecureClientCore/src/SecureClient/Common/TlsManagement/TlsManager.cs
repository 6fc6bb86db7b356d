/*
 * Changes the process-wide ServicePointManager.SecurityProtocol from a version string holding the
 * enum's integer value, and reports the outcome in a TLSResult. Null, empty or "Default" leaves
 * the protocol alone and logs an event. A value equal to the current one is also left alone, but
 * nothing is logged. Failures are caught, logged with the calling application's name, and returned
 * rather than thrown, with TLSVersion left at the original value. Logging is skipped when no
 * logger was given.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace SecureClient.Common.TlsManagement
{
    public class TlsManager
    {
        private readonly ILogger _logger;
        private readonly string _callingApp;

        public TlsManager(ILogger logger,string callingApp)
        {
            _logger = logger;
            _callingApp = callingApp;
        }

        public TLSResult SetTlsVersion(string tlsVersion)
        {
            var result = new TLSResult {AttemptedToSetToVersion = tlsVersion};
            // Captured before any change so that every failure path can report the protocol that
            // is still in effect.
            SecurityProtocolType originalTLSVersion = ServicePointManager.SecurityProtocol;
            
            try
            {
                if (!string.IsNullOrEmpty(tlsVersion) && tlsVersion != "Default")
                {
                    // int.Parse throws FormatException for text such as "abc" and
                    // OverflowException for values out of int range. Both land in the general
                    // catch, not the NotSupportedException one.
                    if ((int)originalTLSVersion != int.Parse(tlsVersion))
                    {
                        // The setter throws NotSupportedException for a value it does not accept,
                        // which goes to the first catch with the protocol unchanged.
                        ServicePointManager.SecurityProtocol = (SecurityProtocolType)int.Parse(tlsVersion);
                        result.SetSuccessfully = true;
                        result.TLSVersion = (SecurityProtocolType)int.Parse(tlsVersion);
                    }
                    else
                    {
                        // A request for the version already in effect counts as not set, and gets
                        // no message and no log entry.
                        result.SetSuccessfully = false;
                        result.TLSVersion = originalTLSVersion;
                    }
                }
                else
                {
                    result.SetSuccessfully = false;
                    result.TLSVersion = originalTLSVersion;
                    result.ResultMessage = string.Format(CultureInfo.CurrentCulture, "TLS version was not changed. Requested version: {0}", tlsVersion);
                    LogResult(result);
                }
            }
            catch (NotSupportedException ex)
            {
                result.SetSuccessfully = false;
                result.TLSVersion = originalTLSVersion;
                result.NotSupportedException = ex;
                result.ResultMessage = "Exception";
                LogException(result);
            }
            catch (Exception ex)
            {
                result.SetSuccessfully = false;
                result.ResultMessage = "Exception";
                result.Exception = ex;
                result.TLSVersion = originalTLSVersion;
                LogException(result, false);
                return result;
            }

            return result;
        }

        /// <summary>
        /// The flag picks which exception property is read. The caller must have filled that
        /// matching property, or the message and stack-trace lines dereference null.
        /// </summary>
        private void LogException(TLSResult result, bool asNotSupportedException = true)
        {
            var messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(_callingApp+" tried to set TLS Version To "+ result.AttemptedToSetToVersion);
            messageBuilder.Append(asNotSupportedException
                ? "TLS may not be supported on this OS. ("
                : "There was an issue setting the TLS version. (");
            messageBuilder.Append("TLS Not Supported Or TLS Version invalid. Version attempt :[");
            messageBuilder.Append(result.AttemptedToSetToVersion);
            messageBuilder.AppendLine("]");
            messageBuilder.AppendLine(asNotSupportedException ? result.NotSupportedException.Message : result.Exception.Message);
            messageBuilder.AppendLine(asNotSupportedException ? result.NotSupportedException.StackTrace : result.Exception.StackTrace);
            string log = messageBuilder.ToString();
            if (_logger != null)
            {
                _logger.LogError(log, LoggerEvent.TLS, "TLS Adjustment Process", 154);
            }
        }

        /// <summary>
        /// Used only for the case where the request was empty or "Default", where ResultMessage
        /// already holds the requested value.
        /// </summary>
        private void LogResult(TLSResult result)
        {
            if (_logger != null)
            {
                _logger.LogEvent(_callingApp+" tried to set "+result.ResultMessage, LoggerEvent.TLS, "TLS Adjustment Process", 164);
            }
        }
    }
}
