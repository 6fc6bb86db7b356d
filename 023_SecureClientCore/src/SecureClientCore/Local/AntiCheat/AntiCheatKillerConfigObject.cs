/*
 * Settable holder carrying one value, a whitelist file name.
 */
namespace SecureClientCore.Local.AntiCheat
{
    public class AntiCheatKillerConfigObject : IAntiCheatKillerConfigObject
    {
        public string WhiteListFileName { get; set; }
    }
}
