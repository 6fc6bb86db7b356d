/*
 * Reads two version settings from the application's appSettings on each call and reformats them
 * into dotted strings by cutting fixed character positions.
 */
using System.Configuration;
using SecureClient.AdminConsole.Interfaces;

namespace SecureClient.AdminConsole.Services
{
    public class AdminConsoleProductService : IAdminConsoleProductService
    {
        public string GetProductVersion()
        {
            var version = ConfigurationManager.AppSettings["ProductVersion"];
            if (string.IsNullOrWhiteSpace(version) == false)
            {
                if (version.Length >= 6)
                {
                    // Character 2 is dropped, so "ABCDEF" becomes "AB.DE"; blank, missing or
                    // shorter values return unchanged, possibly null.
                    version = version.Substring(0, 2) + '.' + version.Substring(3, 2);
                }
            }

            return version;
        }

        public string GetProductFullVersion()
        {
            var version = string.Empty;
            var buildVersion = ConfigurationManager.AppSettings["ProductBuildVersion"];
            if (string.IsNullOrWhiteSpace(buildVersion) == false)
            {
                if (buildVersion.Length >= 11)
                {
                    // Character 2 is skipped, so "ABCDEFGHIJK" becomes "AB.DE.FGH.IJK".
                    version =
                        buildVersion.Substring(0, 2) + '.' +
                        buildVersion.Substring(3, 2) + '.' +
                        buildVersion.Substring(5, 3) + '.' +
                        buildVersion.Substring(8, 3);
                }
            }
            // Missing, blank or too-short settings yield an empty string, not null.
            return version;
        }
    }
}
