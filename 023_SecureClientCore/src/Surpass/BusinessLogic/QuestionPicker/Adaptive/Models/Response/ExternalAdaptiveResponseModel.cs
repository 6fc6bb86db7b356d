/*
 * Envelope that pairs the service's response with the errors it reported, under the keys response
 * and errors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
	[DataContract]
	internal class ExternalAdaptiveResponseModel
	{
		[DataMember(Name = "response")]
		public ExternalAdaptiveResponse Response { get; set; }

		[DataMember(Name = "errors")]
		public IEnumerable<AdaptiveAlgorithmError> Errors { get; set; }
	}
}
