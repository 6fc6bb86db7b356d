/*
 * Builds the file upload URLs. The existence checks take form id, version and section id, while
 * both upload URLs take no arguments.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces {
    public interface IFileUploadResourceControllerUrlFormatter {
        string ItemPoolExists(int testFormId, int testFormVersion, int sectionId);

        string AlgorithmCriteriaExists(int testFormId, int testFormVersion, int sectionId);

        string PostItemPoolAsync();

        string PostAlgorithmCriteriaAsync();
    }
}
