/*
 * Carries the outcome of one attempt to set the TLS protocol: the requested text, the success
 * flag, the resulting protocol, a message and any caught exception.
 */
namespace SecureClient.Common.TlsManagement;

using System;
using System.Net;

public class TLSResult
{
    public string AttemptedToSetToVersion { get; set; }
    public bool SetSuccessfully { get; set; }
    public NotSupportedException NotSupportedException { get; set; }
    public Exception Exception { get; set; }
    public SecurityProtocolType TLSVersion { get; set; }
    public string ResultMessage { get; set; }
}
