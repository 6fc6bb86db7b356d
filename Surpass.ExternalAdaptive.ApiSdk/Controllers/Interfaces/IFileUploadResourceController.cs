/*
 * Contract for the file upload endpoints. It has two existence checks keyed by form id, form
 * version and section id, and two uploads of a FileUploadResource that return a BaseResponseModel.
 */
using System.Net.Http;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;


namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces {
    public interface IFileUploadResourceController {
        ResponseModel<TResult> ItemPoolExists<TResult>(int testFormId, int testFormVersion, int sectionId);
        ResponseModel<TResult> AlgorithmCriteriaExists<TResult>(int testFormId, int testFormVersion, int sectionId);
        BaseResponseModel PostItemPoolAsync(FileUploadResource resource);
        BaseResponseModel PostAlgorithmCriteriaAsync(FileUploadResource resource);
    }
}
