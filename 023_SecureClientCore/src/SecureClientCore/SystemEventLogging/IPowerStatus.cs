/*
 * Power line status, battery charge status and battery life percentage, using Windows Forms types.
 */
using System.Windows.Forms;

namespace SecureClientCore.SystemEventLogging
{
    public interface IPowerStatus
    {
        PowerLineStatus PowerLineStatus { get; }

        BatteryChargeStatus BatteryChargeStatus { get; }

        float BatteryLifePercent { get; }
    }
}
