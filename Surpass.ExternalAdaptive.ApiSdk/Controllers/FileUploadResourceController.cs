/*
 * Calls the file upload endpoints for a test form section's item pool and algorithm criteria. The
 * two Exists methods build a GET URL from form id, form version and section id, and return the
 * reply as ResponseModel<TResult>. The two post methods take an argument-free URL and turn the
 * same FileUploadResource into one multipart form through the shared helper. They send that form
 * with the REST client's multipart call and get a BaseResponseModel back. Within each pair, the
 * methods differ only in which formatter URL they use.
 */
using System.Net.Http;
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using Surpass.ExternalAdaptive.ApiSdk.Interfaces;
using Surpass.ExternalAdaptive.ApiSdk.UrlFormatters.Interfaces;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers {
    public class FileUploadResourceController : IFileUploadResourceController {
        private readonly IRestApiClient _restApiClient;
        private readonly IFileUploadResourceControllerUrlFormatter _fileUploadResourceControllerUrlFormatter;

        internal FileUploadResourceController(IRestApiClient restApiClient, IFileUploadResourceControllerUrlFormatter fileUploadResourceControllerUrlFormatter) {
            _restApiClient = restApiClient;
            _fileUploadResourceControllerUrlFormatter = fileUploadResourceControllerUrlFormatter;
        }

        /// <summary>
        /// Arguments reach the formatter as form id, version, then section id, which is not the
        /// order the adaptive data and item pool Get calls use.
        /// </summary>
        public ResponseModel<TResult> ItemPoolExists<TResult>(int testFormId, int testFormVersion, int sectionId) {
            var url = _fileUploadResourceControllerUrlFormatter.ItemPoolExists(testFormId, testFormVersion, sectionId);
            return _restApiClient.CallGet<ResponseModel<TResult>>(url);
        }

        public ResponseModel<TResult> AlgorithmCriteriaExists<TResult>(int testFormId, int testFormVersion, int sectionId) {
            var url = _fileUploadResourceControllerUrlFormatter.AlgorithmCriteriaExists(testFormId, testFormVersion, sectionId);
            return _restApiClient.CallGet<ResponseModel<TResult>>(url);
        }

       
        public BaseResponseModel PostItemPoolAsync(FileUploadResource resource) {
            var url = _fileUploadResourceControllerUrlFormatter.PostItemPoolAsync();
            var httpContent = MapFileUploadResourceToMultipartFormDataContent(resource);

            return _restApiClient.CallPostWithMultipartFormDataContent<BaseResponseModel>(url, httpContent);
        }

        public BaseResponseModel PostAlgorithmCriteriaAsync(FileUploadResource resource) {
            var url = _fileUploadResourceControllerUrlFormatter.PostAlgorithmCriteriaAsync();
            var httpContent = MapFileUploadResourceToMultipartFormDataContent(resource);

            return _restApiClient.CallPostWithMultipartFormDataContent<BaseResponseModel>(url, httpContent);
        }

        // helper:
        private MultipartFormDataContent MapFileUploadResourceToMultipartFormDataContent(FileUploadResource resource) {
            // Each int is sent as its ToString text, so a TestFormId of 42 becomes the part "42"
            // named TestFormId. The file bytes go as a raw part named File, and a null File makes
            // the ByteArrayContent constructor throw ArgumentNullException.
            var httpContent = new MultipartFormDataContent
            {
                {new StringContent(resource.TestFormId.ToString()), "TestFormId"},
                {new StringContent(resource.TestFormVersion.ToString()), "TestFormVersion" },
                {new StringContent(resource.SectionId.ToString()), "SectionId" },
                {new ByteArrayContent(resource.File), "File" }
            };

            return httpContent;
        }
    }
}
