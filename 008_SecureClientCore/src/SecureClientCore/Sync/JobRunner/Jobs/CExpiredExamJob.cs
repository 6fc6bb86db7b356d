/*
 * Low-priority job that points the data layer at the keycode's last two characters and records a
 * deletion date for that keycode's exam, with no service calls.
 */
using SecureClientCore.Data;
using SecureClientCore.Utility;
using SecureClientCore.Web;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CExpiredExamJob : CJob
    {
        public CExpiredExamJob() : base()
        {
            m_priority = EJobPriorities.Low;
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            dataRef.ChangeToPointAtSuffix(KeyCode.Substring(KeyCode.Length - 2));
            dataRef.SetExamDeletionDate(KeyCode);
        }
    }
}
