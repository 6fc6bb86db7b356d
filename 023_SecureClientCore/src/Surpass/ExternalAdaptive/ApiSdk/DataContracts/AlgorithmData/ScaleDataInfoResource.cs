/*
 * Base scale record with an ID and a long usage count, reused by the item and segment scale types.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ScaleDataInfoResource
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public long UsageCount { get; set; }
    }
}
