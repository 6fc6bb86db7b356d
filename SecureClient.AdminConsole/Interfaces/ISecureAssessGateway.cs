/*
 * Contract for a remote call that posts a token and integer exam ids to a given base URL and
 * returns a wrapped list of ids.
 */
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SecureClient.AdminConsole.Interfaces
{
    public interface ISecureAssessGateway
    {
        Task<SecureAssessResponse<List<int>>> CheckPermissionsForDownloadExamsUrlAsync(string token,
            Uri baseUrl,
            List<int> data,
            Uri proxyUrl = null);
    }
}
