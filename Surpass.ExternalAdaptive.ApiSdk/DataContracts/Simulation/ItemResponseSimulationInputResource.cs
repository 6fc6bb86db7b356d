using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Simulation
{
    /// <summary>
    /// Same itemresponse contract as the live input but without ID. Range rejects negatives; a null
    /// passes Range but fails Required.
    /// </summary>
    [DataContract(Name = "itemresponse", Namespace = "")]
    public class ItemResponseSimulationInputResource
    {

        /// <summary>
        /// <para>Value is required.</para>
        /// <para>The number of marks awarded (scored) to a response uttered by the client. 
        /// There can only be positive values, zero or even decimal numbers. The number 
        /// of marks are supposed to be between zero and the maximum number of marks or otherwise specified.</para>
        /// </summary>
        [Required]
        [Range(0d, double.MaxValue)]
        [DataMember(Name = "awardedmarks")]
        public decimal? AwardedMarks { get; set; }
    }
}
