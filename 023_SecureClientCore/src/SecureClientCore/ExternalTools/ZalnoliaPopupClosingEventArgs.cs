/*
 * Event data for a popup closing: whether the user closed it, and a Cancel flag that handlers can
 * set.
 */
namespace SecureClientCore.ExternalTools
{
    public class ZalnoliaPopupClosingEventArgs
    {
        public ZalnoliaPopupClosingEventArgs(bool userClosing)
        {
            UserClosing = userClosing;
        }

        public bool UserClosing { get; private set; }
        public bool Cancel { get; set; }
    }
}
