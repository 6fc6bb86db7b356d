using System;

namespace ZALNOLIA.Surpass.SecureClient.HubMessages
{
    /// <summary>
    /// DTO with EventArgs 
    /// </summary>
    public class FormFlashSwitcherMessage
    {
        /// <summary>
        /// Nothing here sets this, so it is null until a sender assigns it.
        /// </summary>
        public SecureClientCore.SwitchToFlashDriverEventArgs EventArgs { get; set; }
    }
}
