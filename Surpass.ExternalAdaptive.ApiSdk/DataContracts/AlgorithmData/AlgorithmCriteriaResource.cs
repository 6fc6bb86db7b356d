/*
 * Data contract for the algorithm criteria of a form without segments. It holds scale data, item
 * range and rate settings, curriculum tag limits, test length bounds and a stop standard error,
 * each serialized as its own member.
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

        /// <summary>
        /// EmitDefaultValue false drops this member from the serialized output when it is null,
        /// whereas a null ExposureRate is still written out.
        /// </summary>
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
