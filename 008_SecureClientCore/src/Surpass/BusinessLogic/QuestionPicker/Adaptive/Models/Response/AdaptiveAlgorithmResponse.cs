using System.Runtime.Serialization;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    /// <summary>
    /// The internal adaptive algorithm response
    /// </summary>
    [DataContract(Name = "Algorithmresponse")]
    internal class AdaptiveAlgorithmResponse : IAlgorithmResponse
    {
        /// <summary>
        /// The external model ability estimate
        /// </summary>
        [DataMember(Name = "abilityestimate")]
        public decimal AbilityEstimate { get; set; }

        /// <summary>
        /// the external model standard error
        /// </summary>
        [DataMember(Name = "standarderror")]
        public decimal StandardError { get; set; }

        /// <summary>
        /// Status code of the external adaptive Algorithm
        /// </summary>
        [DataMember(Name = "statuscode")]
        public int StatusCode { get; set; }
    }
}
