/*
 * Marks a keycode's exam for deletion: Run points the data layer at the keycode's suffix store and
 * sets that exam's deletion date, recording no errors.
 */
using SecureClientCore;
using SecureClientCore.Data;
using SecureClientCore.Web;
using SecureClientCore.Logging;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CExpiredExamJob : CJob
    {
        public CExpiredExamJob() : base()
        {
            m_priority = EJobPriorities.EXPIRED_KEYCODE;
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            dataRef.ChangeToPointAtSuffix(KeyCode.Substring(CoreConstants.KEYCODE_SUFFIX_STARTING_LOCATION));
            dataRef.SetExamDeletionDate(KeyCode);
            return;
        }
    }
}
