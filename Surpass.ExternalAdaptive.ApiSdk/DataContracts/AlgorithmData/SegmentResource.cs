/*
 * Data contract for one segment of segmented criteria. It repeats the settings of
 * AlgorithmCriteriaResource with every value made nullable, so a segment may leave any of them
 * unset. It also adds the segments that can follow, per-segment length bounds and a
 * ThreadCategoryCarry flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class SegmentResource
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public IEnumerable<SegmentInfoResource> NextSegments { get; set; }

        [DataMember]
        public int? RandomItems { get; set; }

        [DataMember]
        public decimal? RangeLower { get; set; }

        [DataMember]
        public decimal? RangeUpper { get; set; }

        [DataMember]
        public decimal? SuccessRate { get; set; }

        [DataMember]
        public decimal? Randomesque { get; set; }

        [DataMember]
        public IEnumerable<CurriculumTagResource> CurriculumTags { get; set; }

        [DataMember]
        public int? MinimumLength { get; set; }

        [DataMember]
        public int? MaximumLength { get; set; }

        /// <summary>
        /// These segment length bounds sit beside MinimumLength and MaximumLength. Both pairs are
        /// optional and are serialized separately.
        /// </summary>
        [DataMember]
        public int? MinimumSegmentLength { get; set; }

        [DataMember]
        public int? MaximumSegmentLength { get; set; }

        [DataMember]
        public decimal? StopStdError { get; set; }

        [DataMember]
        public decimal? ExposureRate { get; set; }

        [DataMember]
        public bool? ThreadCategoryCarry { get; set; }
    }
}
