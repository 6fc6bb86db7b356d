using System;
using System.Windows.Forms;

namespace SecureClientCore.SystemEventLogging
{
    /// <summary>
    /// The machine's power state at one reading; BatteryLifePercent is a whole percentage (0 to 100, 255 when unknown).
    /// </summary>
    public class PowerEventArgs : EventArgs
    {
        private const int UNKNOWN_BATTERY_LIFE = 255;

        public PowerEventArgs(PowerLineStatus powerLineStatus, BatteryChargeStatus batteryChargeStatus, float batteryLifePercent)
        {
            PowerLineStatus = powerLineStatus;
            BatteryChargeStatus = batteryChargeStatus;
            BatteryLifePercent = batteryLifePercent > 1 ? UNKNOWN_BATTERY_LIFE : (int)Math.Round(batteryLifePercent * 100);
        }

        public PowerLineStatus PowerLineStatus { get; }

        public BatteryChargeStatus BatteryChargeStatus { get; }

        public int BatteryLifePercent { get; }
    }
}
