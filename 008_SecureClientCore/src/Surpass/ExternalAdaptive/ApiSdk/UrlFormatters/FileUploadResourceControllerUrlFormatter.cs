/*
 * Builds relative paths for the file upload endpoints: two existence checks that take test form
 * id, version and section id, and two upload paths that are fixed strings.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    public class FileUploadResourceControllerUrlFormatter : IFileUploadResourceControllerUrlFormatter
    {
        public string ItemPoolExists(int testFormId, int testFormVersion, int sectionId)
        {
            // Arguments go in the order form id, version, section id; for example (10, 1, 3) gives
            // "api/FileUpload/ItemPoolExists/10/1/3".
            return string.Format("api/FileUpload/ItemPoolExists/{0}/{1}/{2}", testFormId, testFormVersion, sectionId);
        }

        public string AlgorithmCriteriaExists(int testFormId, int testFormVersion, int sectionId)
        {
            return string.Format("api/FileUpload/AlgorithmCriteriaExists/{0}/{1}/{2}", testFormId, testFormVersion, sectionId);
        }

        public string PostItemPoolAsync()
        {
            return "api/FileUpload/PostItemPool";
        }

        public string PostAlgorithmCriteriaAsync()
        {
            return "api/FileUpload/PostAlgorithmCriteria";
        }
    }
}
