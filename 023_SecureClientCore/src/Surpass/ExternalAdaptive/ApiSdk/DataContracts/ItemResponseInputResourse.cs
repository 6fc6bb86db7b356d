using System.ComponentModel.DataAnnotations;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    /// <summary>
    /// The attributes take effect only when a validator runs over the object. AwardedMarks may be
    /// zero, since the Range bounds are inclusive, but not null.
    /// </summary>
    [DataContract(Name = "itemresponse", Namespace = "")]
    public class ItemResponseInputResourse
    {
        /// <summary>
        /// The Id is mandatory.
        /// </summary>
        [Required]
        [DataMember(Name = "id")]
        public string ID { get; set; }

        /// <summary>
        /// Represents the mark obtained by the student.<br />
        /// The AwardedMarks is mandatory and should be a positive number value.
        /// </summary>
        [Required]
        [Range(0d, double.MaxValue)]
        [DataMember(Name = "awardedmarks")]
        public decimal? AwardedMarks { get; set; }

        /// <summary>
        /// Writes one line per field. A null ID or AwardedMarks prints as an empty value.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine($"Item Id: {ID}");
            stringBuilder.AppendLine($"AwardedMarks: {AwardedMarks}");

            return stringBuilder.ToString();
        }
    }
}
