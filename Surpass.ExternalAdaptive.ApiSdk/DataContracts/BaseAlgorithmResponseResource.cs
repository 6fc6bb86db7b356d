/*
 * Defines the fields every algorithm response shares, a standard error and a status code, plus one
 * concrete subtype that adds an ability estimate; the base is abstract, so JSON is read through a
 * registered converter.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "algorithmresponse", Namespace = "")]
    public abstract class BaseAlgorithmResponseResource
    {
        [DataMember(Name = "standarderror")]
        public decimal StandardError { get; set; }

        [DataMember(Name = "statuscode")]
        public int StatusCode { get; set; }
    }

    [DataContract(Name = "citoresponse", Namespace = "")]
    public class PRINOFENResponseResource : BaseAlgorithmResponseResource
    {
        [DataMember(Name = "abilityestimate")]
        public decimal AbilityEstimate { get; set; }
    }
}
