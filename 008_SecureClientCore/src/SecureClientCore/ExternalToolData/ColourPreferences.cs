using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    /// <summary>
    /// Container for external tool file colour preferences.
    /// </summary>
    [DataContract(Name = "colourPreferences", Namespace = "")]
    public class ColourPreferences
    {
        /// <summary>
        /// Gets or sets the background colour.
        /// </summary>
        [DataMember(Name = "backgroundColour", IsRequired = true)]
        public string BackgroundColour { get; set; }

        /// <summary>
        /// Gets or sets the foreground colour.
        /// </summary>
        [DataMember(Name = "foregroundColour", IsRequired = true)]
        public string ForegroundColour { get; set; }
    }
}
