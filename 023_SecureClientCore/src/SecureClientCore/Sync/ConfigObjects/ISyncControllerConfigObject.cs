/*
 * Settings for sync control: job delay settings, timer interval, master-connection flag, suffix,
 * logger, helper methods, data configuration, and an IsConnected check.
 */
using SecureClientCore.Utility;
using SecureClient.Common;

namespace SecureClientCore.Sync.ConfigObjects
{
    public interface ISyncControllerConfigObject
    {
        IJobConfigObject JobConfigObject { get; set; }

        int TimerInterval { get; set; }

        bool MasterConnection { get; set; }

        string Suffix { get; set; }

        ILogger Logger { get; set; }

        IHelperMethods HelperMethods { get; set; }

        ISyncDataConfiguration SyncDataConfiguration { get; }

        bool IsConnected();
    }
}
