/*
 * Forwards an exam download permission check to the gateway, targeting the server root taken from
 * the injected constants, and returns the gateway's response as is.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;
using SecureClientCore.Utility;

namespace SecureClient.AdminConsole.Services
{
    public class AdminConsoleRestExamService : IAdminConsoleRestExamService
    {
        private readonly ISecureAssessGateway _saGateway;
        private readonly IConstants _constants;

        public AdminConsoleRestExamService(ISecureAssessGateway saGateway, IConstants constants)
        {
            _saGateway = saGateway;
            _constants = constants;
        }

        public async Task<SecureAssessResponse<List<int>>> CheckPermissionsForDownloadExamsAsync(string token, List<int> examIds)
        {
            try
            {
                // new Uri throws if SERVER_ROOT is not an absolute URI, so the gateway is never
                // called in that case.
                var serverRoot = new Uri(_constants.SERVER_ROOT);
                return await _saGateway.CheckPermissionsForDownloadExamsUrlAsync(token, serverRoot, examIds).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The bare throw rethrows the original exception with its stack trace, so callers
                // see the same failure as without the try block.
                throw;
            }
        }


    }
}
