// Stand-in for the Windows host's kernel32.dll (SetThreadExecutionState), written from the secure client's
// CNativeHelper.AllowPCToSleep. On Windows under the .NET Framework it hands on to kernel32. Elsewhere there is
// no Windows power manager to tell: it answers NULL, as kernel32 does when it can't set the state.
using System.Runtime.InteropServices;

namespace WindowsHost
{
    public static class Kernel32
    {
        /// <summary>The thread's previous execution state, or 0 when it was not set.</summary>
        public static uint SetThreadExecutionState(uint esFlags)
        {
            return Host.IsWindows ? NativeMethods.SetThreadExecutionState(esFlags) : 0;
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern uint SetThreadExecutionState(uint esFlags);
        }
    }
}
