/*
 * How a tool is shown; values start at 1, so 0 matches no member.
 */
namespace SecureClientCore.Enums
{
    public enum ExternalToolViewType
    {
        Popup = 1,
        Panel = 2,
        Docked = 3
    }
}
