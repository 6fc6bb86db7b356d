/*
 * Only three values: Undefined 0 (None, UNKNOWN), Online 1 (CLOUD), Offline 2.
 */
namespace SecureClientCore.Enums
{
    public enum DistributionMethod
    {
        Undefined,
        None = Undefined,
        UNKNOWN = Undefined,
        Online,
        Offline,
        CLOUD = Online,
        IncludedContentAppendedToLocalPayload = Offline
    }
}
