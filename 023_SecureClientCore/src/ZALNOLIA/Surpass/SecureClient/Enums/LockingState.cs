namespace ZALNOLIA.Surpass.SecureClient.Enums
{
    /// <summary>
    /// How a locking mode change was asked for: Hard by the lockDown request itself,
    /// Soft when it follows the exam's state (on shutDown), None when only the window changes (on exit).
    /// </summary>
    public enum LockingState
    {
        None,
        Soft,
        Hard
    }
}
