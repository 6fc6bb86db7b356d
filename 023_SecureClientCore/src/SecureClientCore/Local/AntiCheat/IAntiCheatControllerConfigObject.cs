/*
 * Exposes one read-only enabled flag for anti-cheat controller configuration.
 */
namespace SecureClientCore.Local.AntiCheat
{
    public interface IAntiCheatControllerConfigObject
    {
        bool Enabled { get; }
    }
}
