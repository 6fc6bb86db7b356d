/*
 * Assembles the settings a sync controller needs from one connection and the shared constants. The
 * constructor reads the key code suffix, the timer interval, the database path and the job delay
 * range from ConstantsFactory. It also builds a helper over a new unmanaged DLL factory and takes
 * the logger singleton. IsConnected asks the stored connection on every call, so it follows later
 * changes; every other value is a snapshot taken at construction.
 */
using Surpass.Common.Windows.UnmanagedDlls;
using SecureClient.Common;
using SecureClientCore.Logging;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Sync.ConfigObjects
{
    public class CSyncControllerConfigObject : ISyncControllerConfigObject
    {
        /// <summary>
        /// Public and static, so replacing it changes the constants read by every later
        /// construction; objects already built keep their values.
        /// </summary>
        public static IConstantsFactory ConstantsFactory = new CConstantsFactory();
        private readonly SecureClientCore.Utility.IConnection m_connectionRef;
        private readonly ISyncDataConfiguration m_syncDataConfiguration;
        public IJobConfigObject JobConfigObject { get; set; }


        public int TimerInterval { get; set; }

        public bool MasterConnection { get; set; }

        public string Suffix { get; set; }

        public ILogger Logger { get; set; }

        public IHelperMethods HelperMethods { get; set; }

        public ISyncDataConfiguration SyncDataConfiguration => m_syncDataConfiguration;

        public bool IsConnected()
        {
            return m_connectionRef.IsConnected;
        }

        /// <summary>
        /// A null connection is stored as given and only fails once IsConnected is called.
        /// </summary>
        public CSyncControllerConfigObject(bool masterConnectionStatus, SecureClientCore.Utility.IConnection conectionRef, ISyncDataConfiguration syncDataConfiguration = null)
        {
            m_connectionRef = conectionRef;
            IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();
            HelperMethods = new CHelperMethods(unmanagedDllFactory);
            Logger = SecureClientCore.Logging.Logger.GetInstance();
            MasterConnection = masterConnectionStatus;
            Suffix = ConstantsFactory.GetConstants().KEY_CODE_SUFIX_REF;
            TimerInterval = ConstantsFactory.GetConstants().LOCAL_SYNC_GET_EXAM_DOWNLOADS_TIMER_INTERVAL;
            // A data configuration from the caller wins. Only a null one is replaced with one
            // built from the constants and this object's logger, which is why Logger is assigned
            // first.
            ISyncDataConfiguration cSyncDataConfiguration = syncDataConfiguration ?? new CSyncDataConfiguration(ConstantsFactory.GetConstants(), Logger);
            m_syncDataConfiguration = cSyncDataConfiguration;
            JobConfigObject = new CJobConfigObject
            {
                JobDelayInSecondsMax = ConstantsFactory.GetConstants().MAX_JOB_DELAY_IN_SECONDS,
                JobDelayInSecondsMin = ConstantsFactory.GetConstants().MIN_JOB_DELAY_IN_SECONDS
            };
        }
    }
}
