namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
    using System.Runtime.Serialization;

    /// <summary>
    /// One earlier item and the marks it earned, sent to the engine to update its estimate.
    /// </summary>
    [DataContract]
    public class ExternalAdaptiveUserResponses
    {
        /// <summary>
        ///  Gets or sets the ItemId of the UserResponse class.
        /// </summary>
        [DataMember(Name = "id")]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the AwardedMarks of the UserResponse class.
        /// </summary>
        [DataMember(Name = "awardedmarks")]
        public decimal? AwardedMarks { get; set; }
    }
}
