namespace SecureClientCore.SystemEventLogging
{
    /// <summary>
    /// Information about the machine the client runs on.
    /// </summary>
    public class SystemInformation : ISystemInformation
    {
        public SystemInformation(IPowerStatus powerStatus)
        {
            PowerStatus = powerStatus;
        }

        public IPowerStatus PowerStatus { get; }
    }
}
