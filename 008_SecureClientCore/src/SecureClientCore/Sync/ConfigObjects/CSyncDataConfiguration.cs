/*
 * Records the local sync database path from the constants once, at construction, together with the
 * logger the caller passes in.
 */
using SecureClient.Common;
using SecureClientCore.Utility;

namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncDataConfiguration : ISyncDataConfiguration
    {
        public ILogger Logger { get; set; }

        public string DatabasePath { get; set; }

        public CSyncDataConfiguration(IConstants constants, ILogger logger)
        {
            DatabasePath = constants.LOCAL_SYNC_DATABASE_PATH;
            Logger = logger;
        }
    }
}
