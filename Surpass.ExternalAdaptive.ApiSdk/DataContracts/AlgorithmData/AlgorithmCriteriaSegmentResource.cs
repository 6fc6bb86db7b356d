/*
 * Data contract for segmented algorithm criteria: scale data that carries a StartSegment, plus the
 * list of segments, each with its own settings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class AlgorithmCriteriaSegmentResource : IAlgorithmCriteriaResource
    {
        [DataMember]
        public ScaleDataSegmentInfoResource ScaleData { get; set; }

        [DataMember]
        public IEnumerable<SegmentResource> Segments { get; set; }
    }
}
