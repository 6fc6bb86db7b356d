using System.Windows.Forms;

namespace SecureClientCore.SystemEventLogging
{
    /// <summary>
    /// The machine's power state, as Windows reports it (through the host: WindowsHost.Power).
    /// </summary>
    public class PowerStatus : IPowerStatus
    {
        public PowerLineStatus PowerLineStatus
        {
            get { return WindowsHost.Power.PowerLineStatus; }
        }

        public BatteryChargeStatus BatteryChargeStatus
        {
            get { return WindowsHost.Power.BatteryChargeStatus; }
        }

        public float BatteryLifePercent
        {
            get { return WindowsHost.Power.BatteryLifePercent; }
        }
    }
}
