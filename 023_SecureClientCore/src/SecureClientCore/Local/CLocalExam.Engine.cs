using System;
using Surpass.BusinessLogic.Marking.SectionMarking.Interfaces;
using SecureClientCore.Utility;

namespace SecureClientCore.Local
{
    /// <summary>
    /// The members whose work depends on the delivery engine. The HTML engine (CLocalExamHTML) reads item packages
    /// from the file store and marks sections locally; the Flash engine's pages are played from the item store by
    /// the Flash player, so these engine-specific calls are not served by this class.
    /// </summary>
    public partial class CLocalExam
    {
        private const string HTML_ENGINE_ONLY = "Served by the HTML delivery engine (CLocalExamHTML)";

        public virtual byte[] GetBytesFileAttach(string fileId)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual string GetItemContentPath(string itemId, string itemVersion, bool forceNewPath = false)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual string GetHtmlPackageFilePath(string itemId, int itemVersion)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual byte[] GetDecryptedItemXmlFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual byte[] GetDecryptedItemHtmlFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual byte[] GetDecryptedItemContentFromFileSystem(string itemId, string versionNumber, string itemPath)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual string GetDecryptedPageXML(string itemId, string versionNumber)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual string GetResultForSection(int sectionId)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual string GetSectionPercentage(string sectionId)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        public virtual SectionMarkResult GetMarkedSectionOutcome(int sectionId)
        {
            throw new NotSupportedException(HTML_ENGINE_ONLY);
        }

        /// <summary>
        /// The number of exams in the current database waiting for their upload.
        /// </summary>
        public virtual int GetAwaitingUploadExamCount()
        {
            return m_data.GetExamsOfState(ExamState.INVIGILATION_ARCHIVED).Rows.Count;
        }

        /// <summary>
        /// Without a connection the candidate's details are confirmed locally: the exam is marked delivered to the
        /// candidate and that state is returned.
        /// </summary>
        public int ConfirmCandidateDetailsOffline()
        {
            const int deliveredToCandidate = (int)EExamStates.Exam_Delivered_To_Candidate;
            m_data.SetExamState(Keycode, deliveredToCandidate);
            return deliveredToCandidate;
        }
    }
}
