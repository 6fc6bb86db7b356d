/*
 * Gathers the settings a sync controller starts with: the timer interval, whether this is the
 * master connection, the key-code suffix, a logger, helper methods and the job delay bounds, all
 * read from the shared constants in the constructor. The connection is kept only to answer
 * IsConnected. The data configuration is either the one passed in or a new one built from the same
 * constants and logger.
 */
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncControllerConfigObject : ISyncControllerConfigObject
    {
        /// <summary>
        /// Static and shared by every instance, so replacing it before construction changes the
        /// constants that every later instance reads.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

        public IJobConfigObject JobConfigObject { get; set; }
        public int TimerInterval { get; set; }
        public bool MasterConnection { get; set; }
        public string Suffix { get; set; }
        public ILogger Logger { get; set; }
        public IHelperMethods HelperMethods { get; set; }

        private readonly IConnection m_connectionRef;
        private readonly ISyncDataConfiguration m_syncDataConfiguration;
        public ISyncDataConfiguration SyncDataConfiguration => m_syncDataConfiguration;

        public bool IsConnected()
        {
            return m_connectionRef.IsConnected;
        }

        public CSyncControllerConfigObject(
            bool masterConnectionStatus,
            IConnection conectionRef,
            ISyncDataConfiguration syncDataConfiguration = null)
        {
            IUnmanagedDllFactory unmanagedDllFactory = null;
            m_connectionRef = conectionRef;
            TimerInterval = ConstantsFactory.GetConstants().LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL;
            MasterConnection = masterConnectionStatus;
            Logger = SecureClientCore.Logging.Logger.GetInstance();
            unmanagedDllFactory = new UnmanagedDllFactory();
            HelperMethods = new CHelperMethods(unmanagedDllFactory);
            Suffix = ConstantsFactory.GetConstants().KEY_CODE_SUFIX_REF;
            // A passed-in configuration wins; only a null argument builds the default one.
            m_syncDataConfiguration = syncDataConfiguration ?? new CSyncDataConfiguration(
                ConstantsFactory.GetConstants(),
                Logger);

            JobConfigObject = new CJobConfigObject()
            {
                JobDelayInSecondsMax = ConstantsFactory.GetConstants().MAX_JOB_DELAY_IN_SECONDS,
                JobDelayInSecondsMin = ConstantsFactory.GetConstants().MIN_JOB_DELAY_IN_SECONDS
            };
        }
    }
}
