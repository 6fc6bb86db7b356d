/*
 * Job for failed exam uploads. Its constructor creates an encryptor, gives it ExtremelyHigh
 * priority and leaves it not runnable, and its Run only blocks the calling thread for one second.
 */
using SecureClientCore.Data;
using SecureClientCore.Web;
using System.Threading;
using System.Xml;

namespace SecureClientCore.Sync.JobRunner.Jobs
{
    public class CFailedUploadExamJob : CJob
    {
        private readonly IServiceFactory m_serviceFactory;
        private readonly IData m_dataAccess;

        private readonly IInvigilateService m_invigilateService;
        private readonly XmlDocument m_structureXml;
        private readonly XmlDocument m_examXml;
        private readonly int m_examInstanceId;
        private readonly Surpass.Common.Encryption.FenreLia.Encryption m_encryptor;
        private readonly string m_failedUploadToken;
        private readonly byte[] m_attachedDocuments;
        private readonly string m_attachedDocumentsFilter;
        private readonly string m_attachedDocumentStructureXml;

        public CFailedUploadExamJob() : base()
        {
            m_encryptor = new Surpass.Common.Encryption.FenreLia.Encryption();
            m_priority = EJobPriorities.ExtremelyHigh;
            // Repeats the false value CJob's constructor already set; Runnable reports this flag
            // to callers.
            m_runnable = false;
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            Thread.Sleep(1000);
        }
    }
}
