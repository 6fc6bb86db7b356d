/*
 * Holds a client's suffix, name and URL; no logic.
 */
using System;

namespace SecureClientCore.Utility
{
    public class CustomClientParameters
    {
        public String Suffix { get; set; }
        public String Name { get; set; }
        public String Url { get; set; }
    }
}
