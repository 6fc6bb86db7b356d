/*
 * Holds a custom client's suffix, name and URL as settable properties.
 */
namespace SecureClientCore.Utility
{
    public class CustomClientParameters
    {
        public string Suffix { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
