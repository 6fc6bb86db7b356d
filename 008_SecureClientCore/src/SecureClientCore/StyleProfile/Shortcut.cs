namespace SecureClientCore.StyleProfile
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a Shortcut with keys
    /// </summary>
    public class Shortcut
    {
        /// <summary>
        /// Gets or sets keys of the shortcut
        /// </summary>
        public List<int> Keys { get; set; }
    }
}
