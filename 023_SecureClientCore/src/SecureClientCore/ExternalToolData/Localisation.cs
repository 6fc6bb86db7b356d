/*
 * Pairs a language code with a list of named messages, serialized under the element name aliasing;
 * both are required.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    [DataContract(Name = "localisation", Namespace = "")]
    public class Localisation
    {
        [DataMember(Name = "languageCode", IsRequired = true, Order = 0)]
        public string LanguageCode { get; set; }
        [DataMember(Name = "aliasing", IsRequired = true, Order = 1)]
        public List<Message> Messages { get; set; }
    }
}
