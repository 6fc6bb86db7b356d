using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    /// <summary>
    /// Model containing the response and any errors from the adaptive algorithm
    /// </summary>
    [DataContract]
    internal class ExternalAdaptiveResponseModel
    {
        /// <summary>
        /// The response from the adaptive algorithm
        /// </summary>
        [DataMember(Name = "response")]
        public ExternalAdaptiveResponse Response { get; set; }

        /// <summary>
        /// The list of errors encountered by the external adaptive API
        /// </summary>
        [DataMember(Name = "errors")]
        public IEnumerable<AdaptiveAlgorithmError> Errors { get; set; }
    }
}
