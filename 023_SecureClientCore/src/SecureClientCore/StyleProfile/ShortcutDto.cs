/*
 * One shortcut as raw key names, resolved later by ProfileShortcuts.
 */
using System.Collections.Generic;

namespace SecureClientCore.StyleProfile
{
    public class ShortcutDto
    {
        public IEnumerable<string> Keys { get; set; }
    }
}
