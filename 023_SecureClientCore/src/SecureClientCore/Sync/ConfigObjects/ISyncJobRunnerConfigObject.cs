/*
 * Settings for a sync job runner: job delay settings, constants, logger, a service factory and a
 * restart interval.
 */
using SecureClient.Common;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Sync.ConfigObjects
{
    public interface ISyncJobRunnerConfigObject
    {
        IJobConfigObject JobConfigObject { get; set; }
        IConstants Constants { get; set; }
        ILogger Logger { get; set; }
        IServiceFactory ServiceFactory { get; set; }
        int RestartInterval { get; set; }
    }
}
