/*
 * Contract for admin console exam work: listing exams, writing a candidate report to a delivery
 * path, uploading, deleting and downloading exams. Exams are named by keycode for upload and
 * delete. The upload and download methods return no data themselves. Results reach handlers
 * attached to the events: an upload-finished response, download progress responses, a
 * permission-check result as strings, and a download-started signal.
 */
using SecureClient.AdminConsole.Models;
using SecureClient.AdminConsole.Responses;

using SecureClientCore;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SecureClient.AdminConsole.Interfaces
{
	public delegate void OnUploadExamsFinishedEventHandler(UploadExamsResponse returnData);
	public delegate void OnDownloadExamsProgressEventHandler(DownloadExamsResponse returnData);
	public delegate void OnDownloadExamsPermissionsCheckEventHandler(IEnumerable<string> returnData);
	public delegate void OnDownloadExamsStartedEventHandler();

	public interface IAdminConsoleExamsService
	{
		event OnUploadExamsFinishedEventHandler OnUploadExamsFinished;
		event OnDownloadExamsProgressEventHandler OnDownloadExamsProgress;
		event OnDownloadExamsPermissionsCheckEventHandler OnDownloadExamsPermissionsCheck;
		event OnDownloadExamsStartedEventHandler OnDownloadExamsStarted;

		IEnumerable<ExamDto> GetAllExams();
		void GenerateCandidateReport(ReportSettings settings, string deliveryPath);
		void UploadExams(UploadExamsTokenSet token, IEnumerable<string> keycodes, string url, string suffix);
		/// <summary>
		/// Takes the same arguments as UploadExams plus an invigilate service URL.
		/// </summary>
		void UploadFailedExams(UploadExamsTokenSet token, IEnumerable<string> keycodes, string url, string suffix, string invigilateServiceUrl);
		void DeleteExams(IEnumerable<string> keycodes);
		/// <summary>
		/// The exams to download arrive as a single string, not as a collection.
		/// </summary>
		Task DownloadExamsAsync(string list, string username, string token);
	}
}
