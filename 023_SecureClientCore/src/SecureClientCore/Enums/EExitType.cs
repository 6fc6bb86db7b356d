/*
 * Ways the client exits: Quit 0, ReStart 1, Finish 2, Cancelled 3.
 */
namespace SecureClientCore.Enums
{
    public enum EExitType
    {
        Quit,
        ReStart,
        Finish,
        Cancelled
    }
}
