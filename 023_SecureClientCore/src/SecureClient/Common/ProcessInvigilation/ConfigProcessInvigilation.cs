/*
 * Holds the process invigilation settings: a delay value and an on/off flag.
 */
namespace SecureClient.Common.ProcessInvigilation;

public class ConfigProcessInvigilation : IConfigProcessInvigilation
{
    public int ProcessInvigilationDelay { get; set; }
    public bool ProcessInvigilationEnabled { get; set; }
}
