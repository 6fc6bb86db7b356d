/*
 * Test form contract whose criteria property is typed as an interface. The KnownType attributes
 * let the data contract serializer resolve both criteria classes, so a new criteria class needs
 * its own KnownType entry.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    [KnownType(typeof(AlgorithmCriteriaResource))]
    [KnownType(typeof(AlgorithmCriteriaSegmentResource))]
    public class TestformResource
    {
        [DataMember]
        public IAlgorithmCriteriaResource AlgorithmCriteria { get; set; }
    }
}
