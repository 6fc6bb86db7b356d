/*
 * Enabled state as an enum; False is 0, the default value.
 */
namespace SecureClientCore.Sync.InfoObjects
{
    public enum EEnabled
    {
        False = 0,
        True = 1
    }
}
