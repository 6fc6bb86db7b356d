/*
 * Shared prefix for relative API routes.
 */
using System.IO;

namespace SecureClient.AdminConsole.SecureAssessCommunication.ApiRoutes
{
    public class ApiRoutes
    {
        /// <summary>
        /// AltDirectorySeparatorChar is '/', giving "api/".
        /// </summary>
        protected static readonly string RootUrl = "api" + Path.AltDirectorySeparatorChar;
    }
}
