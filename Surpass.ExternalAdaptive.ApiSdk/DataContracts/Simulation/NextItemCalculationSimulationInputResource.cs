using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation
{
    /// <summary>
    /// Mirrors NextItemCalculationInputResource field for field, except that its item responses
    /// carry no ID; keep the two in step when the contract changes. Unlike that class it has no
    /// ToString override, so logging an instance prints only the type name.
    /// </summary>
    [DataContract(Name = "nextitemcalculation", Namespace = "")]
    public class NextItemCalculationSimulationInputResource
    {
        /// <summary>
        /// The Id of the test form the candidate is taking
        /// </summary>
        [Required]
        [DataMember(Name = "testformid")]
        public int TestFormID { get; set; }

        /// <summary>
        /// The version of the testform the candidate is taking
        /// Optional, defaults to 0 if not given.
        /// </summary>
        [DataMember(Name = "testformversion")]
        public int? TestFormVersion { get; set; }

        /// <summary>
        /// The id of the section in the test form the candidate is in.
        /// </summary>
        [Required]
        [DataMember(Name = "sectionid")]
        public int SectionID { get; set; }

        /// <summary>
        /// An IETF language code to indicate which language the itemPool should be returned in during post.
        /// This is a optional mandatory field, and will assume an empty string has been sent if it hasnt been included.
        /// </summary>
        [DataMember(Name = "language")]
        public string Language { get; set; }

        /// <summary>
        /// A list of itemresponses to indicate the last x put of item the candidate sat in the ItemPool
        /// that is x=MaximumItems-1.
        /// A list of itemrespons that you have been asked by the algoritm response to send.
        /// </summary>
        [DataMember(Name = "itemresponses")]
        public IEnumerable<ItemResponseSimulationInputResource> ItemResponses { get; set; }
    }
}
