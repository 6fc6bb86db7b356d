using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation
{
    /// <summary>
    /// Shares its contract name and member names with NextItemCalculationInputResource, so both
    /// serialize to the same shape. Only the item response type differs, and it has no id.
    /// </summary>
    [DataContract(Name = "nextitemcalculation", Namespace = "")]
    public class NextItemCalculationSimulationInputResource
    {
        /// <summary>
        /// The TestFormId is mandatory
        /// </summary>
        [Required]
        [DataMember(Name = "testformid")]
        public int TestFormID { get; set; }

        /// <summary>
        /// The TestFormVersion is not mandatory. Default value is 1.
        /// </summary>
        [DataMember(Name = "testformversion")]
        public int? TestFormVersion { get; set; }

        /// <summary>
        /// The SectionId is mandatory
        /// </summary>
        [Required]
        [DataMember(Name = "sectionid")]
        public int SectionID { get; set; }

        /// <summary>
        /// The Language is not mandatory.
        /// </summary>
        [DataMember(Name = "language")]
        public string Language { get; set; }

        /// <summary>
        /// The list of responses to the delivered items.
        /// The ItemResponses is mandatory when the AlgorithmDataResource was not provided.
        /// </summary>
        [DataMember(Name = "itemresponses")]
        public IEnumerable<ItemResponseSimulationInputResource> ItemResponses { get; set; }
    }
}
