/*
 * A mutable record of one open attachment: its file path, main window handle, owning process and
 * display flags, plus a list of further window handles.
 */
using System;
using Surpass.Common.DesktopManagement;
using System.Diagnostics;
using System.Collections.Generic;

namespace SecureClientCore.Attachments
{
    public class RunningAttachment
    {
        public String FilePath { get; set; }
        public IntPtr Window { get; set; }
        public IProcess Process { get; set; }
        public bool ReadOnly { get; set; }
        public bool IsMinimized { get; set; }
        public bool IsSourceMaterial { get; set; }
        /// <summary>
        /// Strips directory and extension from FilePath, so "C:\docs\notes.txt" gives "notes"; a
        /// null FilePath returns null.
        /// </summary>
        public String GetFileNameWithoutExtension()
        {
            return System.IO.Path.GetFileNameWithoutExtension(FilePath);
        }
        public List<IntPtr> InternalHandles = new List<IntPtr>();
    }
}
