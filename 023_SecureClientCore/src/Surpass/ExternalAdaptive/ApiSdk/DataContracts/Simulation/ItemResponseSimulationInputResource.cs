using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation
{
    /// <summary>
    /// Same as the live item response but with no ID. A zero AwardedMarks passes validation and a
    /// null one does not.
    /// </summary>
    [DataContract(Name = "itemresponse", Namespace = "")]
    public class ItemResponseSimulationInputResource
    {
        /// <summary>
        /// Represents the mark obtained by the student.<br />
        /// The AwardedMarks is mandatory and should be a positive number value.
        /// </summary>
        [Required]
        [Range(0d, double.MaxValue)]
        [DataMember(Name = "awardedmarks")]
        public decimal? AwardedMarks { get; set; }
    }
}
