using System;

namespace SecureClientCore.NativeBindings
{
    /// <summary>
    /// The SetThreadExecutionState function enables an application to inform the system that it is in use, thereby 
    /// preventing the system from entering sleep or turning off the display while the application is running.
    ///
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa373208(v=vs.85).aspx
    /// </summary>
    [Flags]
    public enum EXECUTION_STATE : uint
    {
        ES_AWAYMODE_REQUIRED = 0x00000040,

        /// <summary>
        /// Needs the uint base because 0x80000000 exceeds int.MaxValue. Combined, ES_CONTINUOUS |
        /// ES_SYSTEM_REQUIRED is 0x80000001.
        /// </summary>
        ES_CONTINUOUS = 0x80000000,

        ES_DISPLAY_REQUIRED = 0x00000002,

        ES_SYSTEM_REQUIRED = 0x00000001
    }
}
