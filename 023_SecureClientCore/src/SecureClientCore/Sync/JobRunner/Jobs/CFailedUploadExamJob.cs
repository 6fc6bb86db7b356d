/*
 * Job for exams whose upload failed, which reports itself as not runnable. The constructor sets
 * its priority and clears the runnable flag. Run does no upload and does not touch the data layer
 * or service factory; it only sleeps for CoreConstants.IN_MILLISECONDS milliseconds.
 */
using System.Xml;
using SecureClientCore.Sync.ConfigObjects;
using Surpass.Common.Encryption.FenreLia;
using SecureClientCore.Logging;
using SecureClientCore.Data;
using SecureClientCore.Web;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore;
using SecureClientCore.Utility;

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
        private readonly Encryption m_encryptor;

        private readonly string m_failedUploadToken;
        private readonly byte[] m_attachedDocuments;
        private readonly string m_attachedDocumentsFilter;
        private readonly string m_attachedDocumentStructureXml;

        public CFailedUploadExamJob() : base()
        {
            m_encryptor = new Encryption();
            m_priority = EJobPriorities.FAILED_UPLOAD;
            // Runnable reports false, so a runner that checks the flag skips this job.
            m_runnable = false;
        }

        public override void Run(IData dataRef, IServiceFactory serviceFactoryRef)
        {
            System.Threading.Thread.Sleep(CoreConstants.IN_MILLISECONDS);
            return;
        }
    }
}
