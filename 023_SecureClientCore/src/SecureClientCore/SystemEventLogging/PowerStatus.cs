using System.Windows.Forms;

namespace SecureClientCore.SystemEventLogging
{
    /// <summary>
    /// The machine's power state, as Windows reports it.
    /// </summary>
    public class PowerStatus : IPowerStatus
    {
        public PowerLineStatus PowerLineStatus
        {
            get { return System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus; }
        }

        public BatteryChargeStatus BatteryChargeStatus
        {
            get { return System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus; }
        }

        public float BatteryLifePercent
        {
            get { return System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent; }
        }
    }
}
