/*
 * One key combination, held as a list of Windows Forms Keys codes.
 */
using System.Collections.Generic;

namespace SecureClientCore.StyleProfile
{
    public class Shortcut
    {
        public List<int> Keys { get; set; }
    }
}
