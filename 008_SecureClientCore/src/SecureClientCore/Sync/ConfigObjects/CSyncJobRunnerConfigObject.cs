/*
 * Bundles the job delay range, constants, logger, service factory and restart interval for a job
 * runner; the caller sets each one, with no defaults.
 */
using SecureClientCore.Utility;
using SecureClientCore.Web;
using SecureClient.Common;

namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncJobRunnerConfigObject : ISyncJobRunnerConfigObject
    {
        public IJobConfigObject JobConfigObject { get; set; }

        public IConstants Constants { get; set; }
        public ILogger Logger { get; set; }
        public IServiceFactory ServiceFactory { get; set; }

        public int RestartInterval { get; set; }
    }
}
