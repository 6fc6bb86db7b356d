/*
 * Extends the base response with an ability estimate under the key abilityestimate.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "citoresponse", Namespace = "")]
    public class PRINOFENResponseResource : BaseAlgorithmResponseResource
    {
        [DataMember(Name = "abilityestimate")]
        public decimal AbilityEstimate { get; set; }
    }
}
