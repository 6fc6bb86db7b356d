using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    /// <summary>
    /// Container for a translation message.
    /// </summary>
    [DataContract(Name = "message", Namespace = "")]
    public class Message
    {
        /// <summary>
        /// Gets or sets the message name.
        /// </summary>
        [DataMember(Name = "name", IsRequired = true, Order = 0)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the message script.
        /// </summary>
        [DataMember(Name = "script", IsRequired = true, Order = 1)]
        public string Script { get; set; }
    }
}
