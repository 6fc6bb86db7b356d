/*
 * Pairs an engine reply with the errors sent alongside it, under the data member names response
 * and errors.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    internal class ExternalAdaptiveResponseModel
    {
        [DataMember(Name = "response")]
        public ExternalAdaptiveResponse Response { get; set; }

        [DataMember(Name = "errors")]
        public IEnumerable<AdaptiveAlgorithmError> Errors { get; set; }
    }
}
