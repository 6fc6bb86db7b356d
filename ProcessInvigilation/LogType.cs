namespace ProcessInvigilation
{
    /// <summary>
    /// The level a failure of this part is logged at.
    /// </summary>
    public enum LogType
    {
        Info,
        Error
    }
}
