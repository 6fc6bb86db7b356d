/*
 * Contract for an asynchronous permission check for downloading exams: it sends a token and
 * integer exam ids and gets a wrapped list of ids.
 */
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SecureClient.AdminConsole.Interfaces
{
    public interface IAdminConsoleRestExamService
    {
        Task<SecureAssessResponse<List<int>>> CheckPermissionsForDownloadExamsAsync(string token, List<int> examIds);
    }
}
