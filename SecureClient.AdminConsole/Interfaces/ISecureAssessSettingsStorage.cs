/*
 * Contract for settings set up from a keycode and invigilate token and cleared by Reset.
 */
namespace SecureClient.AdminConsole.Interfaces
{
    public interface ISecureAssessSettingsStorage
    {
        /// <summary>
        /// Nullable, so callers must deal with null as well as true and false.
        /// </summary>
        bool? IsOfflineDistributionEnabled { get; }

        void Initialize(string keycode, string invigilateToken);
        void Reset();
    }
}
