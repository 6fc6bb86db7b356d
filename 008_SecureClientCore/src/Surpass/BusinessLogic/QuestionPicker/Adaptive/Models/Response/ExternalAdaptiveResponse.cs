using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    /// <summary>
    /// Response from the external adaptive api
    /// </summary>
    [DataContract]
    internal class ExternalAdaptiveResponse
    {
        /// <summary>
        /// The next item selected by the algorithm
        /// </summary>
        [DataMember(Name = "nextitem")]
        public List<AdaptiveAlgorithmNextItem> NextItem { get; set; }

        /// <summary>
        /// The external algorithm information for the next item result
        /// </summary>
        [DataMember(Name = "algorithmresponse")]
        public AdaptiveAlgorithmResponse AlgorithmResponse { get; set; }

        /// <summary>
        /// Indicates whether a critical error occurred with the current item selection
        /// </summary>
        [DataMember(Name = "criticalerror")]
        public bool CriticalError { get; set; }

        /// <summary>
        /// Indicates whether the algorithm wants to stop the test delivery
        /// </summary>
        [DataMember(Name = "stoptestdelivery")]
        public bool StopTestDelivery { get; set; }
    }
}
