namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the request object for the External Adaptive Api.
    /// </summary>
    [DataContract]
    public class ExternalAdaptiveRequestModel
    {      
        /// <summary>
        /// Gets or sets the TestFormID.
        /// </summary>
        [DataMember(Name = "testformid")]
        public int TestFormID { get; set; }

        /// <summary>
        /// Gets or sets the TestFormVersion.
        /// </summary>
        [DataMember(Name = "testformversion")]
        public int? TestFormVersion { get; set; }

        /// <summary>
        /// Gets or sets the SectionID.
        /// </summary>
        [DataMember(Name = "sectionid")]
        public int SectionID { get; set; }

        /// <summary>
        /// Requested item language, sent to the engine as given.
        /// </summary>
        [DataMember(Name = "language")]
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the TestFormItemResponses.
        /// </summary>
        [DataMember(Name = "itemresponses")]
        public IEnumerable<ExternalAdaptiveUserResponses> ItemResponses { get; set; }
    }
}
