/*
 * Holds the body of an engine reply: the chosen items, the ability data and two flags.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the response model returned by the External Adaptive Api.
    /// </summary>
    [DataContract]
    internal class ExternalAdaptiveResponse
    {
        [DataMember(Name = "nextitem")]
        public List<AdaptiveAlgorithmNextItem> NextItem { get; set; }

        [DataMember(Name = "algorithmresponse")]
        public AdaptiveAlgorithmResponse AlgorithmResponse { get; set; }

        /// <summary>
        /// When true, buildResponse appends a QuestionPickerError whose code is
        /// AlgorithmResponse.StatusCode, or -1 if that is absent.
        /// </summary>
        [DataMember(Name = "criticalerror")]
        public bool CriticalError { get; set; }

        /// <summary>
        /// Becomes IsEndOfSection in the picker response.
        /// </summary>
        [DataMember(Name = "stoptestdelivery")]
        public bool StopTestDelivery { get; set; }
    }
}
