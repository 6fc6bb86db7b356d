namespace SecureClientCore.Sync.InfoObjects
{
    /// <summary>
    /// NoSync is 0, so an unset status reads as NoSync rather than Idle.
    /// </summary>
    public enum EStatusType
    {
        NoSync = 0,
        Idle = 1,
        Busy = 2,
        Warning = 3
    }
}
