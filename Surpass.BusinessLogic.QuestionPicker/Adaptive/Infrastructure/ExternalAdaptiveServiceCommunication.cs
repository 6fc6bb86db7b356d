/*
 * Sends a next-item request to the external adaptive API. Each call builds an
 * ExternalAdaptiveApiClient for the given URL, posts the request model to its NextItemCalculation
 * endpoint and returns the typed response model.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure
{
    using System.Threading.Tasks;
    using Models.Request;
    using Models.Response;
    using Surpass.ExternalAdaptive.ApiSdk;
    using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

    internal class ExternalAdaptiveServiceCommunication : IExternalAdaptiveServiceCommunication
    {
        public ResponseModel<ExternalAdaptiveResponse> GetNextItem(string externalAdaptiveUrl, ExternalAdaptiveRequestModel request)
        {
            // A new client is built on every call, so each request may target a different Source
            // URL and no client is shared.
            var url = new ExternalAdaptiveApiClient(externalAdaptiveUrl);
            return url.NextItemCalculation.Post<ExternalAdaptiveRequestModel, ExternalAdaptiveResponse>(request);
        }

        public Task<ResponseModel<ExternalAdaptiveResponse>> GetNextItemAsync(string externalAdaptiveUrl, ExternalAdaptiveRequestModel request)
        {
            var url = new ExternalAdaptiveApiClient(externalAdaptiveUrl);
            // The task is returned without being awaited here, and the caller awaits it.
            return url.NextItemCalculation.PostAsync<ExternalAdaptiveRequestModel, ExternalAdaptiveResponse>(request);
        }
    }
}
