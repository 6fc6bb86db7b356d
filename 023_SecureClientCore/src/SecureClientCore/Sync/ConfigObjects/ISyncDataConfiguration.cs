/*
 * Logger and database path used for sync data.
 */
using SecureClient.Common;

namespace SecureClientCore.Sync.ConfigObjects
{
    public interface ISyncDataConfiguration
    {
        ILogger Logger { get; set; }
        string DatabasePath { get; set; }
    }
}
