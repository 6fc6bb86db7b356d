using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    /// <summary>
    /// Container for localisation data.
    /// </summary>
    [DataContract(Name = "localisation", Namespace = "")]
    public class Localisation
    {
        /// <summary>
        /// Gets or sets the message language code.
        /// </summary>
        [DataMember(Name = "languageCode", IsRequired = true, Order = 0)]
        public string LanguageCode { get; set; }

        /// <summary>
        /// Gets ot sets the messages.
        /// </summary>
        [DataMember(Name = "aliasing", IsRequired = true, Order = 1)]
        public List<Message> Messages { get; set; }
    }
}
