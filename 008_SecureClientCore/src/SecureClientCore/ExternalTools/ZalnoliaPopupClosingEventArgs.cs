namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Class representing information about a popup form closing.
    /// </summary>
    public class ZalnoliaPopupClosingEventArgs
    {
        /// <summary>
        /// UserClosing is fixed when the object is created. Handlers can set Cancel to stop the
        /// close.
        /// </summary>
        public ZalnoliaPopupClosingEventArgs(bool userClosing)
        {
            UserClosing = userClosing;
        }

        /// <summary>
        /// Gets the user closing flag, that indicates that the user clicked on the close button of the form.
        /// </summary>
        public bool UserClosing { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
