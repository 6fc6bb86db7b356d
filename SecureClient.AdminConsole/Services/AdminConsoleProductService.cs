/*
 * Builds display version strings from the Version app setting by taking characters at fixed
 * positions.
 */
namespace SecureClient.AdminConsole.Services
{
    using System.Configuration;

    using SecureClient.AdminConsole.Interfaces;

    public class AdminConsoleProductService : IAdminConsoleProductService
    {
        public string GetProductVersion()
        {
            var version = ConfigurationManager.AppSettings.Get("Version");
            // For a setting of at least six characters, joins characters 0–1 and 3–4 with a dot
            // and skips index 2; for example, "12.34567890" gives "12.34". Shorter values are
            // returned unchanged, and a missing setting gives null.
            if (!string.IsNullOrWhiteSpace(version) && version.Length >= 6)
            {
                version = $"{version.Substring(0, 2)}.{version.Substring(3, 2)}";
            }

            return version;
        }
        
        /// <summary>
        /// Return the full build number for this product.
        /// </summary>
        public string GetProductFullVersion()
        {
            var fullBuildNumber = string.Empty;
            var version = ConfigurationManager.AppSettings.Get("Version");
            if (!string.IsNullOrWhiteSpace(version) && version.Length >= 11)
            {
                fullBuildNumber = $"{version.Substring(0, 2)}.{version.Substring(3, 2)}.{version.Substring(5, 3)}.{version.Substring(8, 3)}";
            }
            return fullBuildNumber;
        }
    }
}
