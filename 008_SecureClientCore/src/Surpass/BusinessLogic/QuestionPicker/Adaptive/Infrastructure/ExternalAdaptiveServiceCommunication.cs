using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response;
using Surpass.ExternalAdaptive.ApiSdk;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure
{
    /// <summary>
    /// External adaptive service communication class giving access
    /// to the adaptive API
    /// </summary>
    internal class ExternalAdaptiveServiceCommunication : IExternalAdaptiveServiceCommunication
    {
        /// <summary>
        /// Gets the next item using the adaptive api
        /// </summary>
        /// <param name="source">The api source used to create the <see cref="ExternalAdaptiveApiClient"/></param>
        /// <param name="request">Request object</param>
        /// <returns>Instance of the <see cref="ResponseModel{ExternalAdaptiveResponse}"/></returns>
        public ResponseModel<ExternalAdaptiveResponse> GetNextItem(string source, ExternalAdaptiveRequestModel request)
        {
            // A new client is built on each call from the request's source, so each request may
            // target a different endpoint and no client is reused.
            var api = new ExternalAdaptiveApiClient(source);
            return api.NextItemCalculation.Post<ExternalAdaptiveRequestModel, ExternalAdaptiveResponse>(request);
        }
        

        /// <summary>
        /// Gets the next item using the external adaptive api
        /// </summary>
        /// <param name="source">The api source used to create the <see cref="ExternalAdaptiveApiClient"/></param>
        /// <param name="request">Request object</param>
        /// <returns>Instance of the <see cref="ResponseModel{ExternalAdaptiveResponse}"/></returns>
        public Task<ResponseModel<ExternalAdaptiveResponse>> GetNextItemAsync(string source, 
            ExternalAdaptiveRequestModel request)
        {
            // The task is returned without awaiting it. A failure while building the client throws
            // before any task exists, while request failures surface when the caller awaits.
            var api = new ExternalAdaptiveApiClient(source);
            return api.NextItemCalculation.PostAsync<ExternalAdaptiveRequestModel, 
                ExternalAdaptiveResponse>(request);
        }
    }
}
