/*
 * Connection state; Offline is 0, so an unset value reads Offline.
 */
namespace SecureClientCore.Sync.InfoObjects
{
    public enum EConnection
    {
        Offline = 0,
        Online = 1
    }
}
