/*
 * Carries the engine's ability estimate, its standard error and a status code. buildResponse
 * copies all three and reuses StatusCode as the error code when a critical error is flagged.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    using System.Runtime.Serialization;
    using Framework.Interfaces;

    [DataContract(Name = "Algorithmresponse")]
    internal class AdaptiveAlgorithmResponse : IAlgorithmResponse
    {
        [DataMember(Name = "abilityestimate")]
        public decimal AbilityEstimate { get; set; }

        [DataMember(Name = "standarderror")]
        public decimal StandardError { get; set; }

        [DataMember(Name = "statuscode")]
        public int StatusCode { get; set; }
    }
}
