namespace SecureClient.AdminConsole.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using SecureClient.AdminConsole.Interfaces;
    using SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels;
    using SecureClientCore.Utility;

    public class AdminConsoleRestExamService : IAdminConsoleRestExamService
    {
        private readonly ISecureAssessGateway _saGateway;
        private readonly IConstants _constants;

        public AdminConsoleRestExamService(ISecureAssessGateway saGateway, IConstants constants)
        {
            _saGateway = saGateway;
            _constants = constants;
        }

        /// <summary>
        /// Check if Session user has Click licensing permissions.
        /// List of resources (exams) for which to check permissions.
        /// If all resources are assigned the result success is true
        /// If one or more examIds are not assigned, and list of examIds are returned in data property.
        /// </summary>
        /// <param name="token"> Click licensing permissions. </param>
        /// <param name="examIds"> Exam id list. </param>
        /// <returns> look above. </returns>
        public async Task<SecureAssessResponse<List<int>>> CheckPermissionsForDownloadExamsAsync(string token, List<int> examIds)
        {
            // SERVER_ROOT is read on each call, not at construction. A relative or malformed value
            // throws UriFormatException here.
            Uri serverUri = new Uri(this._constants.SERVER_ROOT);

            // The continuation does not need the caller's synchronization context.
            return await this._saGateway.CheckPermissionsForDownloadExamsUrlAsync(token, serverUri, examIds).ConfigureAwait(false);
        }
    }
}
