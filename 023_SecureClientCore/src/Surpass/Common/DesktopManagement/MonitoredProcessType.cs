namespace Surpass.Common.DesktopManagement
{
    public enum MonitoredProcessType
    {
        Monitored,
        UnExpected,
        LaunchedPlayer,
        StandardCalculator
    }
}
