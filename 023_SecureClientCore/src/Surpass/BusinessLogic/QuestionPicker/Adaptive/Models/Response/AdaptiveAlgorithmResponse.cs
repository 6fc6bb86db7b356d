using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
	/// <summary>
	/// Adaptive
	/// </summary>
	[DataContract(Name = "Algorithmresponse")]
	internal class AdaptiveAlgorithmResponse : IAlgorithmResponse
	{
		/// <summary>
		/// AbilityEstimate
		/// </summary>
		[DataMember(Name = "abilityestimate")]
		public decimal AbilityEstimate { get; set; }

		/// <summary>
		/// StandardError
		/// </summary>
		[DataMember(Name = "standarderror")]
		public decimal StandardError { get; set; }

		/// <summary>
		/// StatusCode
		/// </summary>
		[DataMember(Name = "statuscode")]
		public int StatusCode { get; set; }
	}
}
