using SecureClient.Common.ProcessInvigilation;
using SecureClientCore.Configuration.Factories;

namespace SecureClientCore.ConfigFactory
{
    /// <summary>
    /// Builds the configuration objects the container registers, from the client's constants (app.config).
    /// </summary>
    public static class ConfigControllerFactory
    {
        public static IConfigProcessInvigilation GetProcessInvigilationConfiguration()
        {
            var constants = new CConstantsFactory().GetConstants();

            return new ConfigProcessInvigilation
            {
                ProcessInvigilationDelay = constants.PROCESS_INVIGILATION_DELAY,
                ProcessInvigilationEnabled = constants.PROCESS_INVIGILATION_ENABLED
            };
        }
    }
}
