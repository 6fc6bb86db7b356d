using System;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Native calls the program makes at start-up.
    /// </summary>
    public static class CNativeHelper
    {
        [Flags]
        private enum ExecutionState : uint
        {
            SystemRequired = 0x00000001,
            DisplayRequired = 0x00000002,
            Continuous = 0x80000000
        }

        /// <summary>kernel32's SetThreadExecutionState, through the host (WindowsHost.Kernel32).</summary>
        private static ExecutionState SetThreadExecutionState(ExecutionState flags)
        {
            return (ExecutionState)WindowsHost.Kernel32.SetThreadExecutionState((uint)flags);
        }

        /// <summary>
        /// Lets the machine sleep (true) or keeps it and its display awake while the client runs (false).
        /// </summary>
        public static void AllowPCToSleep(bool allow)
        {
            SetThreadExecutionState(allow
                ? ExecutionState.Continuous
                : ExecutionState.Continuous | ExecutionState.SystemRequired | ExecutionState.DisplayRequired);
        }
    }
}
