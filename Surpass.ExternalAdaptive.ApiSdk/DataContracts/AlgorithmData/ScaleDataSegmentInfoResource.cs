/*
 * Scale info for segmented criteria, extending ID and UsageCount with a StartSegment string.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ScaleDataSegmentInfoResource : ScaleDataInfoResource
    {
        [DataMember]
        public string StartSegment { get; set; }
    }
}
