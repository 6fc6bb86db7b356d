/*
 * Builds the relative paths for file uploads: two existence checks keyed by form, version and
 * section, and two fixed paths for posting item pools and algorithm criteria.
 */
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters
{
    /// <inheritdoc />
    public class FileUploadResourceControllerUrlFormatter : IFileUploadResourceControllerUrlFormatter
    {
        /// <inheritdoc />
        public string ItemPoolExists(int testFormId, int testFormVersion, int sectionId)
        {
            // For example, (7, 1, 3) gives "FileUpload/ItemPool/7/1/3/"; these check paths end
            // with a slash, while the post paths do not.
            return $"FileUpload/ItemPool/{testFormId}/{testFormVersion}/{sectionId}/";
        }

        /// <inheritdoc />
        public string AlgorithmCriteriaExists(int testFormId, int testFormVersion, int sectionId)
        {
            return $"FileUpload/AlgorithmCriteria/{testFormId}/{testFormVersion}/{sectionId}/";
        }

        /// <inheritdoc />
        public string PostItemPoolAsync()
        {
            return "FileUpload/ItemPool";
        }

        /// <inheritdoc />
        public string PostAlgorithmCriteriaAsync()
        {
            return "FileUpload/AlgorithmCriteria";
        }
    }
}
