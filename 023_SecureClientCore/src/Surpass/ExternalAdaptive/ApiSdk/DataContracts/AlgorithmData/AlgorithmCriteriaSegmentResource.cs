/*
 * Segmented form of the algorithm criteria. ScaleData adds a StartSegment ID to the base scale
 * fields. Each SegmentResource has its own ID and a NextSegments list that points to other
 * segments by ID, each with an optional Lowerbound. A segment also carries nullable copies of the
 * flat criteria fields, so any of them can be left unset, plus segment-length bounds and
 * ThreadCategoryCarry.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ScaleDataSegmentInfoResource : ScaleDataInfoResource
    {
        [DataMember]
        public string StartSegment { get; set; }
    }

    [DataContract]
    public class SegmentInfoResource
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public decimal? Lowerbound { get; set; }
    }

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

    /// <summary>
    /// A non-null Segments list is the test that the JSON converter uses to choose this type over
    /// the flat criteria. An empty array still counts as segmented.
    /// </summary>
    [DataContract]
    public class AlgorithmCriteriaSegmentResource : IAlgorithmCriteriaResource
    {
        [DataMember]
        public ScaleDataSegmentInfoResource ScaleData { get; set; }

        [DataMember]
        public IEnumerable<SegmentResource> Segments { get; set; }
    }
}
