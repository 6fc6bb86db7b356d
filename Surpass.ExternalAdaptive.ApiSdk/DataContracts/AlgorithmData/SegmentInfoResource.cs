/*
 * Data contract naming a following segment by ID, with an optional decimal lower bound.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class SegmentInfoResource
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public decimal? Lowerbound { get; set; }
    }
}
