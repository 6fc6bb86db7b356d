/*
 * One operation over all opened windows, with no arguments or result.
 */
namespace SecureClientCore.Local.AntiCheat
{
    public interface IAntiCheatMonitor
    {
        void MonitorAllOpenedWindows();
    }
}
