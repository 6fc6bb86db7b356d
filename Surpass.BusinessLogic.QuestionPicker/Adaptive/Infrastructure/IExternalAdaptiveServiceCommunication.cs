/*
 * Lets AdaptiveAlgorithmController reach the external adaptive engine through a supplied
 * implementation. Both members take the engine URL and the request model and return the typed
 * response.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure
{
    using Models.Request;
    using Models.Response;
    using Surpass.ExternalAdaptive.ApiSdk;
    using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
    using System.Threading.Tasks;

    internal interface IExternalAdaptiveServiceCommunication
    {
        ResponseModel<ExternalAdaptiveResponse> GetNextItem(string externalAdaptiveUrl, ExternalAdaptiveRequestModel request);

        Task<ResponseModel<ExternalAdaptiveResponse>> GetNextItemAsync(string externalAdaptiveUrl, ExternalAdaptiveRequestModel request);
    }
}
