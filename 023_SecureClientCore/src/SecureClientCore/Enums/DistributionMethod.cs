namespace SecureClientCore.Enums
{
    public enum DistributionMethod
    {
        Undefined,
        Online,
        Offline
    }
}
