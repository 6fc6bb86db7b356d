/*
 * Data contracts for a request to the external adaptive service: test form, section, language and
 * the marks awarded so far for each answered item. The DataMember names set the lowercase keys
 * used when these models are serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request
{
	/// <summary>
	/// Unlike the other types here, it has no DataContract attribute.
	/// </summary>
	public class ExternalAdaptiveRequest
	{
		public string Source { get; set; }

		public ExternalAdaptiveRequestModel RequestModel { get; set; }
	}
	
	[DataContract]
	public class ExternalAdaptiveUserResponses
	{
		/// <summary>
		/// Id
		/// </summary>
		[DataMember(Name = "id")]
		public string ID { get; set; }

		/// <summary>
		/// AwardedMarks
		/// </summary>
		[DataMember(Name = "awardedmarks")]
		public decimal? AwardedMarks { get; set; }
	}

	[DataContract]
	public class ExternalAdaptiveRequestModel
	{
		/// <summary>
		/// TestFormID
		/// </summary>
		[DataMember(Name = "testformid")]
		public int TestFormID { get; set; }

		/// <summary>
		/// TestFormVersion
		/// </summary>
		[DataMember(Name = "testformversion")]
		public int? TestFormVersion { get; set; }

		/// <summary>
		/// SectionID
		/// </summary>
		[DataMember(Name = "sectionid")]
		public int SectionID { get; set; }
		
		/// <summary>
		/// Language
		/// </summary>
		[DataMember(Name = "language")]
		public string Language { get; set; }

		/// <summary>
		/// AwardedMarks is nullable, so an entry can carry no mark.
		/// </summary>
		[DataMember(Name = "itemresponses")]
		public IEnumerable<ExternalAdaptiveUserResponses> ItemResponses { get; set; }
	}
}
