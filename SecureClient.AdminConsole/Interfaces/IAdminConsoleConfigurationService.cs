/*
 * Contract for checking whether offline distribution is permitted and for getting or changing the
 * current distribution method.
 */
using SecureClientCore.Enums;

namespace SecureClient.AdminConsole.Interfaces
{
    public interface IAdminConsoleConfigurationService
    {
        bool IsOfflineDistributionAllowed();
        DistributionMethod GetCurrentDistributionMethod();
        void SetDistributionMethod(DistributionMethod method);
    }
}
