/*
 * Builds the relative paths for the upload service. The two existence checks put form id, version
 * and section into the path, and the two post endpoints are fixed strings.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    public class FileUploadResourceControllerUrlFormatter : IFileUploadResourceControllerUrlFormatter
    {
        /// <summary>
        /// For example, ItemPoolExists(5, 2, 7) gives
        /// "api/v4/UploadFiles/ItemPoolExists/5/2/Section/7".
        /// </summary>
        public string ItemPoolExists(int testFormId, int testFormVersion, int sectionId)
        {
            return $"api/v4/UploadFiles/ItemPoolExists/{testFormId}/{testFormVersion}/Section/{sectionId}";
        }

        public string AlgorithmCriteriaExists(int testFormId, int testFormVersion, int sectionId)
        {
            return $"api/v4/UploadFiles/AlgorithmCriteriaExists/{testFormId}/{testFormVersion}/Section/{sectionId}";
        }

        /// <summary>
        /// Despite the Async suffix, this only returns a path string and does no I/O.
        /// </summary>
        public string PostItemPoolAsync()
        {
            return $"api/v4/UploadFiles/PostItemPool";
        }

        public string PostAlgorithmCriteriaAsync()
        {
            return $"api/v4/UploadFiles/PostAlgorithmCriteria";
        }
    }
}
