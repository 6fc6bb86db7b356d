namespace ZALNOLIA.SecureAssess.Core.DocumentReport
{
	/// <summary>
	/// Value type: assignment copies all three fields, and default instances hold null strings.
	/// </summary>
	public struct documentReport
	{
		/// <summary>
		/// The href to the document report xml document
		/// </summary>
		public string urlToDocument;

		/// <summary>
		/// The report name. For example Safety Management System
		/// </summary>
		public string reportName;

		/// <summary>
		/// The id of the specified document report. For example 1, 3, 4 etc
		/// </summary>
		public string reportInstanceName;
	}
}
