/*
 * Flat algorithm criteria with single, non-nullable values for item counts, ranges, lengths and
 * the stop error. Randomesque sets EmitDefaultValue false, so a null value is left out when
 * written, while a null ExposureRate is written as an explicit null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class AlgorithmCriteriaResource : IAlgorithmCriteriaResource
    {
        [DataMember]
        public ScaleDataInfoResource ScaleData { get; set; }

        [DataMember]
        public int RandomItems { get; set; }

        [DataMember]
        public decimal RangeLower { get; set; }

        [DataMember]
        public decimal RangeUpper { get; set; }

        [DataMember]
        public decimal SuccessRate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public decimal? Randomesque { get; set; }

        [DataMember]
        public IEnumerable<CurriculumTagResource> CurriculumTags { get; set; }

        [DataMember]
        public int MinimumLength { get; set; }

        [DataMember]
        public int MaximumLength { get; set; }

        [DataMember]
        public decimal StopStdError { get; set; }

        [DataMember]
        public decimal? ExposureRate { get; set; }
    }
}
