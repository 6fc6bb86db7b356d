namespace Surpass.Common.Encryption
{
    /// <summary>
    /// Whose key the Data Protection API uses: the current user's or the machine's.
    /// </summary>
    public enum ESecurityLevel
    {
        UserSecurity,
        MachineSecurity,
        LocalMachine = MachineSecurity
    }
}
