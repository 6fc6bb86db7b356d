/*
 * Builds relative route URIs under a shared "api/v1/" root. The permission-check route resolves to
 * api/v1/InvigilateExams/GetPermissionsForDownloadTests and is relative, so it needs a base URL
 * before it can be called.
 */
using System;

namespace SecureClient.AdminConsole.SecureAssessCommunication.ApiRoutes
{
    public class ApiRoutes
    {
        protected static readonly string RootUrl = "api/v1/";
    }

    internal class InvigilateExamsApi : ApiRoutes
    {
        private static readonly string _invigilateExams = RootUrl + "InvigilateExams";
        public static Uri CheckPermissionsForDownloadExamsUrl => new Uri(_invigilateExams + "/GetPermissionsForDownloadTests", UriKind.Relative);
    }
}
