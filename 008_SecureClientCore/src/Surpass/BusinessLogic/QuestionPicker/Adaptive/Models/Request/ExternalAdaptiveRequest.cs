using Surpass.Common.Model.UserResponses.Interfaces;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
    /// <summary>
    /// The external adaptive request
    /// </summary>
    public class ExternalAdaptiveRequest
    {
        /// <summary>
        /// The api source for the next item selection
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The request model containing the additional data supplied
        /// to the next item selector
        /// </summary>
        public ExternalAdaptiveRequestModel RequestModel { get; set; }
    }

    /// <summary>
    /// The external adaptive user responses
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ExternalAdaptiveUserResponses
    {
        /// <summary>
        /// The unique user test id
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "id")]
        public string ID { get; set; }

        /// <summary>
        /// The score of the user test
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "awardedmarks")]
        public decimal? AwardedMarks { get; set; }
    }
}
