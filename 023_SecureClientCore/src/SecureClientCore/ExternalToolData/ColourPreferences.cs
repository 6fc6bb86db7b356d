/*
 * Holds two colour strings for a data contract with no XML namespace; both elements must be
 * present when deserializing.
 */
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    [DataContract(Name = "colourPreferences", Namespace = "")]
    public class ColourPreferences
    {
        [DataMember(Name = "backgroundColour", IsRequired = true)]
        public string BackgroundColour { get; set; }

        [DataMember(Name = "foregroundColour", IsRequired = true)]
        public string ForegroundColour { get; set; }
    }
}
