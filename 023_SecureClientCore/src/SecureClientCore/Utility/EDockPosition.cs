/*
 * Left or right docking; Left is 0, so unset means Left.
 */
namespace SecureClientCore.Utility
{
    public enum EDockPosition
    {
        Left = 0,
        Right = 1
    }
}
