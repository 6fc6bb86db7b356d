/*
 * One error reported by the external adaptive algorithm, as a numeric code and a message.
 */
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
	internal class AdaptiveAlgorithmError
	{
		[DataMember(Name = "errorCode")]
		public int ErrorCode { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }
	}
}
