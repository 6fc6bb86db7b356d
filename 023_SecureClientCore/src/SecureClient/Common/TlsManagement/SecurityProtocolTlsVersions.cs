namespace SecureClient.Common.TlsManagement;

/// <summary>
/// The TLS version names the TLSVersion setting may hold.
/// </summary>
public static class SecurityProtocolTlsVersions
{
    public const string Tls12 = "TLSv1.2";
}
