/*
 * Checks a user name and password, and reads permission and offline settings by token.
 */
namespace SecureClientCore.Web
{
    public interface IMembershipService
    {
        string ValidateUser(string userName, string password);
        string GetAllPermissionsForToken(string token);
        string GetOfflineDistributionSettingForToken(string token);
    }
}
