/*
 * Holds a white-list file name that can be read and replaced.
 */
namespace SecureClientCore.Local.AntiCheat
{
    public interface IAntiCheatKillerConfigObject
    {
        string WhiteListFileName { get; set; }
    }
}
