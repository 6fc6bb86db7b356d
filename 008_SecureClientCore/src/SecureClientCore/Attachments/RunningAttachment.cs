/*
 * Holds the state of one opened attachment: its file, window handle, process and status flags,
 * plus a list of further handles.
 */
using Surpass.Common.DesktopManagement;
using System;
using System.Collections.Generic;
using System.IO;

namespace SecureClientCore.Attachments
{
    public class RunningAttachment
    {
        public string FilePath { get; set; }

        public IntPtr Window { get; set; }

        public IProcess Process { get; set; }

        public bool ReadOnly { get; set; }

        public bool IsMinimized { get; set; }

        public bool IsSourceMaterial { get; set; }

        /// <summary>
        /// For "C:\docs\notes.txt" this returns "notes"; a null FilePath gives null.
        /// </summary>
        public string GetFileNameWithoutExtension()
        {
            return Path.GetFileNameWithoutExtension(FilePath);
        }

        public List<IntPtr> InternalHandles = new List<IntPtr>();
    }
}
