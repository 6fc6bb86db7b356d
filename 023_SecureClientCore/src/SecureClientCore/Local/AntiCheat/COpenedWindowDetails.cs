/*
 * Holds one classified window's handle, lowercased title, class name, owning process id and
 * process name.
 */
using System;

namespace SecureClientCore.Local.AntiCheat
{
    public class COpenedWindowDetails
    {
        public string WindowText { get; set; }
        public string WindowClassName { get; set; }
        public IntPtr WindowHandler { get; set; }
        public int WindowProcessId { get; set; }

        public string WindowProcessName { get; set; }
    }
}
