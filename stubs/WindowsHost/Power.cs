// Stand-in for the Windows host's power status (System.Windows.Forms.SystemInformation.PowerStatus),
// written from the secure client's SystemEventLogging.PowerStatus. On Windows under the .NET Framework
// it hands on to Windows Forms. Mono's Windows Forms does not implement it, so elsewhere it reads this
// machine's own figures from /sys/class/power_supply, and reports no battery where there is none.
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WindowsHost
{
    public static class Power
    {
        private const string PowerSupplies = "/sys/class/power_supply";

        public static PowerLineStatus PowerLineStatus
        {
            get
            {
                if (Host.IsWindows) return SystemInformation.PowerStatus.PowerLineStatus;
                var mains = Supply("Mains");
                return mains == null ? PowerLineStatus.Unknown : Read(mains, "online") == "1" ? PowerLineStatus.Online : PowerLineStatus.Offline;
            }
        }

        public static BatteryChargeStatus BatteryChargeStatus
        {
            get
            {
                if (Host.IsWindows) return SystemInformation.PowerStatus.BatteryChargeStatus;
                var battery = Supply("Battery");
                if (battery == null) return BatteryChargeStatus.NoSystemBattery;
                var percent = BatteryLifePercent * 100;
                var status = percent > 66 ? BatteryChargeStatus.High : percent < 5 ? BatteryChargeStatus.Critical : percent < 33 ? BatteryChargeStatus.Low : 0;
                return Read(battery, "status") == "Charging" ? status | BatteryChargeStatus.Charging : status;
            }
        }

        /// <summary>0 to 1, or 255 when unknown, as Windows reports it.</summary>
        public static float BatteryLifePercent
        {
            get
            {
                if (Host.IsWindows) return SystemInformation.PowerStatus.BatteryLifePercent;
                var battery = Supply("Battery");
                int capacity;
                return battery != null && int.TryParse(Read(battery, "capacity"), out capacity) ? capacity / 100f : 255f;
            }
        }

        private static string Supply(string type)
        {
            return Directory.Exists(PowerSupplies)
                ? Directory.GetDirectories(PowerSupplies).FirstOrDefault(d => Read(d, "type") == type)
                : null;
        }

        private static string Read(string supply, string file)
        {
            var path = Path.Combine(supply, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
    }
}
