namespace SecureClientCore.StyleProfile
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a Shortcut
    /// </summary>
    public class ShortcutDto
    {
        /// <summary>
        /// Gets or sets the keys (string) that contains the Shortcut
        /// </summary>
        public IEnumerable<string> Keys { get; set; }
    }
}
