/*
 * Flags for a system-parameters call; SPIF_SENDCHANGE and SPIF_SENDWININICHANGE share value 2.
 */
namespace SecureClientCore.NativeBindings
{
    public enum SPIF
    {
        None = 0,
        SPIF_UPDATEINIFILE = 0x01,
        SPIF_SENDCHANGE = 0x02,
        SPIF_SENDWININICHANGE = 0x02
    }
}
