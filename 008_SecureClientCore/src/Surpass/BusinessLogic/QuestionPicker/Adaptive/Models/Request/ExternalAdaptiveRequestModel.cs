using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
    /// <summary>
    /// The request required by the adaptive api
    /// </summary>
    [DataContract]
    public class ExternalAdaptiveRequestModel
    {
        /// <summary>
        /// The unique external test form id
        /// </summary>
        [DataMember(Name = "testformid")]
        public int TestFormID { get; set; }

        /// <summary>
        /// The external test form version
        /// </summary>
        [DataMember(Name = "testformversion")]
        public int? TestFormVersion { get; set; }

        /// <summary>
        /// The external section id
        /// </summary>
        [DataMember(Name = "sectionid")]
        public int SectionID { get; set; }

        /// <summary>
        /// The current section language
        /// </summary>
        [DataMember(Name = "language")]
        public string Language { get; set; }

        /// <summary>
        /// The current user item responses
        /// </summary>
        [DataMember(Name = "itemresponses")]
        public IEnumerable<ExternalAdaptiveUserResponses> ItemResponses { get; set; }
    }
}
