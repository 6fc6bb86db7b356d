/*
 * Horizontal alignment; Center is an alias of Centre, both equal 1.
 */
namespace SecureClientCore.StyleProfile
{
    public enum EDeliveryHorizontalAlignment
    {
        Left = 0,
        Centre = 1,
        Center = Centre,
        Right = 2
    }
}
