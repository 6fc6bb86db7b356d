namespace SecureClient.Common.TlsManagement;

public static class SharedGlobalConstants
{
    /// <summary>
    /// Event id logged with informational TLS entries.
    /// </summary>
    public const int InformationEventID = 0;
}
