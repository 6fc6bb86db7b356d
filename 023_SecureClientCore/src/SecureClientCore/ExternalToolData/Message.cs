/*
 * Pairs a name with a script string as a data contract element; both members are required, in this
 * order.
 */
using System.Runtime.Serialization;

namespace SecureClientCore.ExternalToolData
{
    [DataContract(Name = "message", Namespace = "")]
    public class Message
    {
        [DataMember(Name = "name", IsRequired = true, Order = 0)]
        public string Name { get; set; }

        [DataMember(Name = "script", IsRequired = true, Order = 1)]
        public string Script { get; set; }
    }
}
