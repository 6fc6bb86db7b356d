/*
 * Invigilation calls to change an exam's duration or store a failed upload, whose document
 * arguments default to empty and null.
 */
namespace SecureClientCore.Web
{
    public interface IInvigilateService
    {
        string ModifyDurationForExamInstance(string token, int examInstanceId, int durationValue, string reason, int defaultDuration);

        string StoreFailedUploadForExamSession(string token, int examInstanceId, string examXml, string uploadedDocumentsStructureXml = "", byte[] attachedDocuments = null);
    }
}
