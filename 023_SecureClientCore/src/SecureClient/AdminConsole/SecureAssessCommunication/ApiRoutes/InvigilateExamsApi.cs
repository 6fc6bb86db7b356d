/*
 * Builds the relative route for checking download permissions on exams.
 */
using System;

namespace SecureClient.AdminConsole.SecureAssessCommunication.ApiRoutes
{
    internal class InvigilateExamsApi : ApiRoutes
    {
        private static readonly string _invigilateExams = RootUrl + "invigilateExams" + '/';
        /// <summary>
        /// Gives the relative Uri "api/invigilateExams/checkPermissionsForDownloadExams" and
        /// creates a new instance on each access.
        /// </summary>
        public static Uri CheckPermissionsForDownloadExamsUrl => new Uri(_invigilateExams + "checkPermissionsForDownloadExams", UriKind.Relative);
    }
}
