using System;

namespace SecureClient.Common
{
    /// <summary>
    /// The window helpers the process starters and the attachment code share.
    /// </summary>
    public interface IHelperMethodsCommon
    {
        bool BringToFront(IntPtr handle, IntPtr ownerHandle, bool applyZOrderTop = false);

        void SendItBack(IntPtr handle);

        string GetWindowClassName(IntPtr handle);
    }
}
