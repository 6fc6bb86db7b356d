/*
 * Two ways to authenticate: Keycode (0) or Pin (1).
 */
namespace SecureClientCore.Enums
{
    public enum AuthType
    {
        Keycode,
        Pin
    }
}
