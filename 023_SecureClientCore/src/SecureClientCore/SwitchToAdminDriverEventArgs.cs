/*
 * Event argument type carrying nothing beyond what the base EventArgs provides.
 */
using System;

namespace SecureClientCore
{
    public class SwitchToAdminDriverEventArgs : EventArgs
    {
    }
}
