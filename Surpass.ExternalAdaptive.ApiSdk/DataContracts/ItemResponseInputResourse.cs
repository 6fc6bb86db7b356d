using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "itemresponse", Namespace = "")]
    public class ItemResponseInputResourse
    {
        /// <summary>
        /// Required rejects both null and empty strings under data annotations validation.
        /// </summary>
        [Required]
        [DataMember(Name = "id")]
        public string ID { get; set; }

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

        /// <summary>
        /// Logging summary with one property per line; a null AwardedMarks prints as empty quotes.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"ID: '{ID}'");
            sb.AppendLine($"AwardedMarks: '{AwardedMarks}'");

            return sb.ToString();
        }
    }
}
