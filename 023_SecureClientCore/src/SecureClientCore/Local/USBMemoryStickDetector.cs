using System;
using System.IO;

namespace USBMemoryStickDetector
{
    /// <summary>
    /// The memory stick the admin console copies exams to (CLocalAdmin.CopyExamsToUsb); the detector library itself
    /// is not in the tree, written from that caller.
    /// </summary>
    public static class DetectMemoryStick
    {
        /// <summary>
        /// Whether the drive with this root is there and still has room: after a failed copy, false is reported as a
        /// full memory stick.
        /// </summary>
        public static bool Detect(string driveRoot)
        {
            try
            {
                var drive = new DriveInfo(driveRoot);
                return drive.IsReady && drive.AvailableFreeSpace > 0;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
