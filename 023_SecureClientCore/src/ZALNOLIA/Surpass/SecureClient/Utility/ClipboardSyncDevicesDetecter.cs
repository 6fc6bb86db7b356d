/*
 * Answers a yes/no check by delegating to ClipboardSyncDevicesChecker, but only when
 * WindowsIdentity reports Windows 10 or later; on older systems the answer is false.
 */
using System;
using SecureClient.UWPDesktop;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    internal class ClipboardSyncDevicesDetecter
    {
        internal bool IsEnabled()
        {
            // Starts as false so that both older Windows versions and any exception, which is
            // logged below and swallowed, return false instead of propagating.
            var isEnabled = false;

            try
            {

                if (WindowsIdentity.IsWindowsTenOrHigher())
                {
                    ClipboardSyncDevicesChecker clipboardSyncDevicesChecker = new ClipboardSyncDevicesChecker();
                    isEnabled = clipboardSyncDevicesChecker.IsEnabled();
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance()
                    .LogException(
                        SecureClientCore.Logging.Components.SecureClient.ToString(),
                        ex,
                        "ClipboardSyncDevicesDetecter",
                        "IsEnabled");

            }

            return isEnabled;
        }
    }
}
