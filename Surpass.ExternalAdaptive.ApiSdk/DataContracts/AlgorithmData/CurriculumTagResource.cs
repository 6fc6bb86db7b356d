/*
 * Data contract for the limits on one curriculum tag. Its counts and fractions are all nullable,
 * so any bound can be left unset and serialized as null.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class CurriculumTagResource
    {
        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public int? MinimumItems { get; set; }

        [DataMember]
        public int? MaximumItems { get; set; }

        [DataMember]
        public decimal? MinimumFraction { get; set; }

        [DataMember]
        public decimal? MaximumFraction { get; set; }
    }
}
