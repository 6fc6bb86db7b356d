/*
 * Base data contract holding a scale ID and a usage count stored as a long, which the other scale
 * contracts extend.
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
