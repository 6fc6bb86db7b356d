/*
 * Result of a next-item calculation: the items to present next, the algorithm's estimate and
 * status, and flags for critical error and stopping delivery.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
	[DataContract]
	internal class ExternalAdaptiveResponse
	{
		[DataMember(Name = "nextitem")]
		public List<AdaptiveAlgorithmNextItem> NextItem { get; set; }

		[DataMember(Name = "algorithmresponse")]
		public AdaptiveAlgorithmResponse AlgorithmResponse { get; set; }

		[DataMember(Name = "criticalerror")]
		public bool CriticalError { get; set; }
		
		[DataMember(Name = "stoptestdelivery")]
		public bool StopTestDelivery { get; set; }
	}
}
