/*
 * Scale data for one item. It inherits ID and UsageCount, and adds a list of difficulty values
 * plus optional discrimination and guessing numbers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ScaleDataResource : ScaleDataInfoResource
    {
        [DataMember]
        public IEnumerable<decimal> Difficulty { get; set; }

        [DataMember]
        public decimal? Discrimination { get; set; }

        [DataMember]
        public decimal? Guessing { get; set; }
    }
}
