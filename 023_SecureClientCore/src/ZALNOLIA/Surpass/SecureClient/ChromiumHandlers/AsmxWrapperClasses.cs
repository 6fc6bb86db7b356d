/*
 * Defines classes mapped for XmlSerializer that model a SOAP 1.1 envelope and the request bodies
 * sent to a secureassess web service. Envelope holds a Body, and Body has one property per
 * operation element, each typed as one of the nested request classes. Each request class maps its
 * properties to child elements in the secureassess namespace. When a request is deserialized into
 * Envelope, only the Body properties whose elements are present get set and the rest stay null, so
 * the non-null property shows which operation was sent.
 */
using System;
using System.Xml.Serialization;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
	/// <summary>
	/// Serves only as a container for the nested types and has no members of its own besides them.
	/// </summary>
	public class AsmxWrapperClasses
	{
		/// <summary>
		/// Unlike its siblings this class has no XmlRoot, so serialized on its own its root would
		/// take the class name with no namespace. Inside Body, the XmlElement on the
		/// SubmitExamForHtml property supplies both the name and the namespace.
		/// </summary>
		public class SubmitExamForHtml
		{
			/// <summary>
			/// Elements bind only on an exact, case-sensitive local name plus namespace. A token
			/// element with other casing or in another namespace is skipped, and Token stays null.
			/// </summary>
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }

			[XmlElement(ElementName = "examInstanceId",Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }

			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }

			/// <summary>
			/// Because the attribute lives in the reserved xmlns namespace, it stands for the
			/// xmlns:tns prefix declaration on the element. Its value is the namespace URI the
			/// prefix is bound to.
			/// </summary>
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}

		/// <summary>
		/// XmlRoot only takes effect when this type is the document root. Nested under Body, the
		/// XmlElement on the matching Body property decides the element name.
		/// </summary>
		[XmlRoot(ElementName = "SyncSecureLocalLogsintoSecureAsessCentralserver", Namespace = "http://assessment.example/secureassess/")]
		public class SyncSecureLocalLogsintoSecureAsessCentralserver
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			/// <summary>
			/// The XML payload travels as element text, not as child nodes. XmlSerializer escapes
			/// its markup on write and unescapes it on read, so the property always holds a string.
			/// </summary>
			[XmlElement(ElementName = "dataXML", Namespace = "http://assessment.example/secureassess/")]
			public string DataXML { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}


		/// <summary>
		/// Carries nothing but the token and the tns declaration.
		/// </summary>
		[XmlRoot(ElementName = "DestroyToken", Namespace = "http://assessment.example/secureassess/")]
		public class DestroyToken
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}


		[XmlRoot(ElementName = "GetResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
		public class GetResultForExamInstance
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}


		[XmlRoot(ElementName = "SubmitExam", Namespace = "http://assessment.example/secureassess/")]
		public class SubmitExam
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}


		/// <summary>
		/// Has no Tns property, so an xmlns:tns declaration on this element is not captured.
		/// SectionId is kept as text here.
		/// </summary>
		[XmlRoot(ElementName = "GetSectionSummaryFeedbackResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
		public class GetSectionSummaryFeedbackResultForExamInstance
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlElement(ElementName = "sectionId", Namespace = "http://assessment.example/secureassess/")]
			public string SectionId { get; set; }

		}


		[XmlRoot(ElementName = "GetExamSummaryFeedbackResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
		public class GetExamSummaryFeedbackResultForExamInstance
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			/// <summary>
			/// Like DataXML, this nested XML is carried as escaped text inside one string element.
			/// </summary>
			[XmlElement(ElementName = "userNavigationAndItemXml", Namespace = "http://assessment.example/secureassess/")]
			public string UserNavigationAndItemXml { get; set; }

		}


		[XmlRoot(ElementName = "GetSectionPercentage", Namespace = "http://assessment.example/secureassess/")]
		public class GetSectionPercentage
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "sectionId", Namespace = "http://assessment.example/secureassess/")]
			public string SectionId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
		}



		/// <summary>
		/// Unlike most requests, this one carries no token or hash, only the current section and
		/// item ids.
		/// </summary>
		[XmlRoot(ElementName = "GetNextItemForBranchingSection", Namespace = "http://assessment.example/secureassess/")]
		public class GetNextItemForBranchingSection
		{

			[XmlElement(ElementName = "currentSectionId", Namespace = "http://assessment.example/secureassess/")]
			public string CurrentSectionId { get; set; }
			[XmlElement(ElementName = "currentItemId", Namespace = "http://assessment.example/secureassess/")]
			public string CurrentItemId { get; set; }
		}


		[XmlRoot(ElementName = "GetItemResponse", Namespace = "http://assessment.example/secureassess/")]
		public class GetItemResponse
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }
			/// <summary>
			/// The version is a string like the ids, so no numeric parsing happens during
			/// deserialization and any text passes through unchanged.
			/// </summary>
			[XmlElement(ElementName = "itemVersion", Namespace = "http://assessment.example/secureassess/")]
			public string ItemVersion { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }

		}


		[XmlRoot(ElementName = "SetExamUserNavigationAndItemResponses", Namespace = "http://assessment.example/secureassess/")]
		public class SetExamUserNavigationAndItemResponses
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "userNavigationAndItemXml", Namespace = "http://assessment.example/secureassess/")]
			public string UserNavigationAndItemXml { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}


		[XmlRoot(ElementName = "GetExamInstanceStatus", Namespace = "http://assessment.example/secureassess/")]
		public class GetExamInstanceStatus
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}



		[XmlRoot(ElementName = "GetExamScript", Namespace = "http://assessment.example/secureassess/")]
		public class GetExamScript
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
		}


		/// <summary>
		/// Body reuses this type for the GetAliasTermsForExam element as well, so both elements
		/// bind only languageCode and the tns declaration.
		/// </summary>
		[XmlRoot(ElementName = "InitialiseAliasTerms", Namespace = "http://assessment.example/secureassess/")]
		public class InitialiseAliasTerms
		{
			[XmlElement(ElementName = "languageCode", Namespace = "http://assessment.example/secureassess/")]
			public string LanguageCode { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
		}




		[XmlRoot(ElementName = "GetAliasTerms", Namespace = "http://assessment.example/secureassess/")]
		public class GetAliasTerms
		{
			/// <summary>
			/// The PascalCase LanguageCode property receives the token element, while the
			/// lower-case languageCode property below receives the languageCode element. The two
			/// names differ only by case, which C# allows.
			/// </summary>
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string LanguageCode { get; set; }
			[XmlElement(ElementName = "languageCode", Namespace = "http://assessment.example/secureassess/")]
			public string languageCode { get; set; }
		}



		/// <summary>
		/// Body also reuses this type for the GetCommandLineArgs element, so that element is read
		/// with the same keyCode, hash and flag fields.
		/// </summary>
		[XmlRoot(ElementName = "ValidateKeycodeForHtml", Namespace = "http://assessment.example/secureassess/")]
		public class ValidateKeycodeForHtml
		{
			[XmlElement(ElementName = "keyCode", Namespace = "http://assessment.example/secureassess/")]
			public string KeyCode { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			/// <summary>
			/// The flags are strings, not bools, so whatever text the client sends is kept verbatim
			/// and is never parsed or rejected here.
			/// </summary>
			[XmlElement(ElementName = "isPrecacheMode", Namespace = "http://assessment.example/secureassess/")]
			public string IsPrecacheMode { get; set; }
			[XmlAttribute(AttributeName = "tns", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Tns { get; set; }
			/// <summary>
			/// XmlSerializer writes elements in declaration order, so on output this element comes
			/// after isPrecacheMode. The tns attribute declared between them is written on the
			/// start tag instead.
			/// </summary>
			[XmlElement(ElementName = "downloadingForLater", Namespace = "http://assessment.example/secureassess/")]
			public string DownloadingForLater { get; set; }
		}




		[XmlRoot(ElementName = "ValidateKeycode", Namespace = "http://assessment.example/secureassess/")]
		public class ValidateKeycode
		{
			[XmlElement(ElementName = "keyCode", Namespace = "http://assessment.example/secureassess/")]
			public string KeyCode { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlElement(ElementName = "isPrecacheMode", Namespace = "http://assessment.example/secureassess/")]
			public string IsPrecacheMode { get; set; }
		}




		[XmlRoot(ElementName = "ValidatePin", Namespace = "http://assessment.example/secureassess/")]
		public class ValidatePin
		{
			/// <summary>
			/// The only field, so any other child element of ValidatePin is ignored during
			/// deserialization.
			/// </summary>
			[XmlElement(ElementName = "pinNumber", Namespace = "http://assessment.example/secureassess/")]
			public string PinNumber { get; set; }
		}


		/// <summary>
		/// Body binds this type under the element name ValidateResume. The ValidateResumeCode name
		/// in XmlRoot applies only when the class is the document root.
		/// </summary>
		[XmlRoot(ElementName = "ValidateResumeCode", Namespace = "http://assessment.example/secureassess/")]
		public class ValidateResumeCode
		{
			[XmlElement(ElementName = "resumeCode", Namespace = "http://assessment.example/secureassess/")]
			public string ResumeCode { get; set; }
		}


		/// <summary>
		/// Has the same shape as ConfirmCandidateDetailsForHtml. Separate types let each be bound
		/// to its own Body element.
		/// </summary>
		[XmlRoot(ElementName = "ConfirmCandidateDetails", Namespace = "http://assessment.example/secureassess/")]
		public class ConfirmCandidateDetails
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "keyCode", Namespace = "http://assessment.example/secureassess/")]
			public string KeyCode { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			/// <summary>
			/// Client details arrive as one opaque string, and their format is not interpreted
			/// here.
			/// </summary>
			[XmlElement(ElementName = "clientInformation", Namespace = "http://assessment.example/secureassess/")]
			public string ClientInformation { get; set; }
		}


		[XmlRoot(ElementName = "ConfirmCandidateDetailsForHtml", Namespace = "http://assessment.example/secureassess/")]
		public class ConfirmCandidateDetailsForHtml
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
			[XmlElement(ElementName = "keyCode", Namespace = "http://assessment.example/secureassess/")]
			public string KeyCode { get; set; }
			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }
			[XmlElement(ElementName = "clientInformation", Namespace = "http://assessment.example/secureassess/")]
			public string ClientInformation { get; set; }
		}


		/// <summary>
		/// The document operations identify the exam by examSessionId rather than examInstanceId
		/// and send no hash.
		/// </summary>
		[XmlRoot(ElementName = "GetDocumentListForItemHtml", Namespace = "http://assessment.example/secureassess/")]
		public class GetDocumentListForItemHtml
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }
			[XmlElement(ElementName = "examSessionId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamSessionId { get; set; }
		}


		[XmlRoot(ElementName = "DeleteDocument", Namespace = "http://assessment.example/secureassess/")]
		public class DeleteDocument
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }
			[XmlElement(ElementName = "examSessionId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamSessionId { get; set; }
			[XmlElement(ElementName = "documentId", Namespace = "http://assessment.example/secureassess/")]
			public string DocumentId { get; set; }
		}


		/// <summary>
		/// Adds the new file name to the same token, item, session and document identifiers that
		/// DeleteDocument uses.
		/// </summary>
		[XmlRoot(ElementName = "RenameDocument", Namespace = "http://assessment.example/secureassess/")]
		public class RenameDocument
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }
			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }
			[XmlElement(ElementName = "examSessionId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamSessionId { get; set; }
			[XmlElement(ElementName = "documentId", Namespace = "http://assessment.example/secureassess/")]
			public string DocumentId { get; set; }
			[XmlElement(ElementName = "newFileName", Namespace = "http://assessment.example/secureassess/")]
			public string NewFileName { get; set; }
		}

		/// <summary>
		/// Body binds this type under the GetGAMeasurementIDFromConfiguration element. Its single
		/// child is named in all lower case as measurementid.
		/// </summary>
		[XmlRoot(ElementName = "GetGAMeasurementIDResponse", Namespace = "http://assessment.example/secureassess/")]
		public class GetGAMeasurementIDResponse
		{
			[XmlElement(ElementName = "measurementid", Namespace = "http://assessment.example/secureassess/")]
			public string Measurementid { get; set; }
		}

		/// <summary>
		/// Every property maps one operation element. A message normally fills one of them, and
		/// elements that match no property are skipped by XmlSerializer rather than raising an
		/// error.
		/// </summary>
		[XmlRoot(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
		public class Body
		{
			[XmlElement(ElementName = "InitialiseAliasTerms", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.InitialiseAliasTerms InitialiseAliasTerms { get; set; }

			[XmlElement(ElementName = "GetGAMeasurementIDFromConfiguration", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetGAMeasurementIDResponse GetGAMeasurementIDFromConfiguration { get; set; }

			/// <summary>
			/// The GetAliasTermsForExam element is read into InitialiseAliasTerms, not
			/// GetAliasTerms, so only its languageCode and tns are captured.
			/// </summary>
			[XmlElement(ElementName = "GetAliasTermsForExam", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.InitialiseAliasTerms GetAliasTerms { get; set; }

			[XmlElement(ElementName = "ValidateKeycodeForHtml", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ValidateKeycodeForHtml ValidateKeycodeForHtml { get; set; }

			/// <summary>
			/// GetCommandLineArgs is read with the ValidateKeycodeForHtml shape.
			/// </summary>
			[XmlElement(ElementName = "GetCommandLineArgs", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ValidateKeycodeForHtml GetCommandLineArgs { get; set; }

			[XmlElement(ElementName = "ValidateKeycode", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ValidateKeycode ValidateKeycode { get; set; }

			[XmlElement(ElementName = "ValidatePin", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ValidatePin ValidatePin { get; set; }

			/// <summary>
			/// Binds the element named ValidateResume, not ValidateResumeCode.
			/// </summary>
			[XmlElement(ElementName = "ValidateResume", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ValidateResumeCode ValidateResumeCode { get; set; }

			[XmlElement(ElementName = "ConfirmCandidateDetails", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ConfirmCandidateDetails ConfirmCandidateDetails { get; set; }

			[XmlElement(ElementName = "ConfirmCandidateDetailsForHtml", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.ConfirmCandidateDetailsForHtml ConfirmCandidateDetailsForHtml { get; set; }

			[XmlElement(ElementName = "GetExamScript", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetExamScript GetExamScript { get; set; }

			[XmlElement(ElementName = "GetExamInstanceStatus", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetExamInstanceStatus GetExamInstanceStatus { get; set; }


			[XmlElement(ElementName = "SetExamUserNavigationAndItemResponses", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.SetExamUserNavigationAndItemResponses SetExamUserNavigationAndItemResponses { get; set; }

			[XmlElement(ElementName = "GetItemResponse", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetItemResponse GetItemResponse { get; set; }

			[XmlElement(ElementName = "SubmitExam", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.SubmitExam SubmitExam { get; set; }

			[XmlElement(ElementName = "GetExamSummaryFeedbackResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetExamSummaryFeedbackResultForExamInstance GetExamSummaryFeedbackResultForExamInstance { get; set; }

			[XmlElement(ElementName = "GetResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetResultForExamInstance GetResultForExamInstance { get; set; }

			[XmlElement(ElementName = "DestroyToken", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.DestroyToken DestroyToken { get; set; }

			[XmlElement(ElementName = "SyncSecureLocalLogsintoSecureAsessCentralserver", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.SyncSecureLocalLogsintoSecureAsessCentralserver SyncSecureLocalLogsintoSecureAsessCentralserver { get; set; }

			[XmlElement(ElementName = "SubmitExamForHtml", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.SubmitExamForHtml SubmitExamForHtml { get; set; }

			[XmlElement(ElementName = "GetDocumentListForItemHtml", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetDocumentListForItemHtml GetDocumentListForItemHtml { get; set; }

			[XmlElement(ElementName = "DeleteDocument", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.DeleteDocument DeleteDocument { get; set; }

			[XmlElement(ElementName = "RenameDocument", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.RenameDocument RenameDocument { get; set; }

			[XmlElement(ElementName = "GetSectionSummaryFeedbackResultForExamInstance", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetSectionSummaryFeedbackResultForExamInstance GetSectionSummaryFeedbackResultForExamInstance { get; set; }

			[XmlElement(ElementName = "GetSectionPercentage", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetSectionPercentage GetSectionPercentage { get; set; }

			[XmlElement(ElementName = "GetNextItemForBranchingSection", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.GetNextItemForBranchingSection GetNextItemForBranchingSection { get; set; }

			/// <summary>
			/// UploadAudio, DownloadAudio and SubmitSection are nested classes declared after
			/// Envelope. C# resolves them regardless of order.
			/// </summary>
			[XmlElement(ElementName = "UploadAudio", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.UploadAudio UploadAudio { get; set; }

			[XmlElement(ElementName = "DownloadAudio", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.DownloadAudio DownloadAudio { get; set; }

			[XmlElement(ElementName = "SubmitSection", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.SubmitSection SubmitSection { get; set; }
		}


		/// <summary>
		/// Deserializing with this type as root needs a root element named Envelope in the SOAP 1.1
		/// namespace. Any other root makes XmlSerializer throw InvalidOperationException.
		/// </summary>
		[XmlRoot(ElementName = "Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
		public class Envelope
		{
			[XmlElement(ElementName = "Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
			public AsmxWrapperClasses.Body Body { get; set; }
			/// <summary>
			/// These three properties map the xmlns:SOAP-ENV, xmlns:s and xmlns:xsi prefix
			/// declarations. Setting them before serializing emits those declarations on the
			/// Envelope start tag.
			/// </summary>
			[XmlAttribute(AttributeName = "SOAP-ENV", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string SOAPENV { get; set; }
			[XmlAttribute(AttributeName = "s", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string S { get; set; }
			[XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
			public string Xsi { get; set; }
		}

		/// <summary>
		/// Unlike most requests, this one mixes string identifiers with a typed array and a bool.
		/// </summary>
		[XmlRoot(ElementName = "UploadAudio", Namespace = "http://assessment.example/secureassess/")]
		public class UploadAudio
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }

			[XmlElement(ElementName = "documentId", Namespace = "http://assessment.example/secureassess/")]
			public string DocumentId { get; set; }

			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }

			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }

			/// <summary>
			/// Maps the audioChunks element. The chunks inside it are bound through
			/// AudioChunkArray.
			/// </summary>
			[XmlElement(ElementName = "audioChunks", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.AudioChunkArray AudioChunks { get; set; }

			/// <summary>
			/// The text is parsed as xs:boolean, which accepts true, false, 1 or 0, and any other
			/// text makes deserialization throw. A missing element leaves the value false.
			/// </summary>
			[XmlElement(ElementName = "saveAllAttempts", Namespace = "http://assessment.example/secureassess/")]
			public bool SaveAllAttempts { get; set; }
		}

		// Array wrapper class for proper SOAP XML serialization
		[XmlRoot(ElementName = "audioChunks", Namespace = "http://assessment.example/secureassess/")]
		public class AudioChunkArray
		{
			/// <summary>
			/// XmlElement on the array makes each chunk a repeated AudioChunk element directly
			/// inside audioChunks, with no extra wrapper. For example, audioChunks holding two
			/// AudioChunk children yields Chunks of length 2.
			/// </summary>
			[XmlElement(ElementName = "AudioChunk", Namespace = "http://assessment.example/secureassess/")]
			public AsmxWrapperClasses.AudioChunk[] Chunks { get; set; }
		}

		[XmlRoot(ElementName = "AudioChunk", Namespace = "http://assessment.example/secureassess/")]
		public class AudioChunk
		{
			/// <summary>
			/// The text must parse as an xs:int or deserialization throws. A missing ChunkId leaves
			/// 0, which cannot be told apart from a real chunk 0.
			/// </summary>
			[XmlElement(ElementName = "ChunkId", Namespace = "http://assessment.example/secureassess/")]
			public int ChunkId { get; set; }

			/// <summary>
			/// Attempt follows the same int rules as ChunkId, so it defaults to 0 when the element
			/// is absent.
			/// </summary>
			[XmlElement(ElementName = "Attempt", Namespace = "http://assessment.example/secureassess/")]
			public int Attempt { get; set; }

			/// <summary>
			/// The chunk payload is kept as a string, and its encoding is not checked or decoded
			/// here.
			/// </summary>
			[XmlElement(ElementName = "Content", Namespace = "http://assessment.example/secureassess/")]
			public string Content { get; set; }
		}

		/// <summary>
		/// Uses the same identifiers as UploadAudio, without the chunks or the attempts flag.
		/// </summary>
		[XmlRoot(ElementName = "DownloadAudio", Namespace = "http://assessment.example/secureassess/")]
		public class DownloadAudio
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }

			[XmlElement(ElementName = "documentId", Namespace = "http://assessment.example/secureassess/")]
			public string DocumentId { get; set; }

			[XmlElement(ElementName = "itemId", Namespace = "http://assessment.example/secureassess/")]
			public string ItemId { get; set; }

			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }
		}

		[XmlRoot(ElementName = "SubmitSection", Namespace = "http://assessment.example/secureassess/")]
		public class SubmitSection
		{
			[XmlElement(ElementName = "token", Namespace = "http://assessment.example/secureassess/")]
			public string Token { get; set; }

			[XmlElement(ElementName = "examInstanceId", Namespace = "http://assessment.example/secureassess/")]
			public string ExamInstanceId { get; set; }

			[XmlElement(ElementName = "hash", Namespace = "http://assessment.example/secureassess/")]
			public string Hash { get; set; }

			/// <summary>
			/// SectionId is an int here, unlike the string SectionId in the other requests. A
			/// non-numeric value throws during deserialization, and a missing element leaves 0.
			/// </summary>
			[XmlElement(ElementName = "sectionId", Namespace = "http://assessment.example/secureassess/")]
			public int SectionId { get; set; }
		}
	}
}
