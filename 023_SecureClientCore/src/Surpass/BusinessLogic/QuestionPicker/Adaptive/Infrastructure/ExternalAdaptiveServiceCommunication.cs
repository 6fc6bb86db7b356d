/*
 * Posts an adaptive request model to the external adaptive service's next-item calculation
 * endpoint and returns the typed response, with a blocking form and a task-based form. Each call
 * builds a new API client from the given base URI, so this class keeps no client or connection
 * between calls.
 */
using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response;
using Surpass.ExternalAdaptive.ApiSdk;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure {
	/// <inheritdoc cref="IExternalAdaptiveServiceCommunication" />
	/// <summary>
	/// Service for accessing External Adaptive Algorithm Web API
	/// </summary>
	internal class ExternalAdaptiveServiceCommunication : IExternalAdaptiveServiceCommunication {
		/// <inheritdoc />
		public ResponseModel<ExternalAdaptiveResponse> GetNextItem(string baseApiUri,
			ExternalAdaptiveRequestModel requestModel) {
			var apiClient = new ExternalAdaptiveApiClient(baseApiUri);

			var response =
				apiClient.NextItemCalculation.Post<ExternalAdaptiveRequestModel, ExternalAdaptiveResponse>(requestModel);

			return response;
		}

		/// <summary>
		/// Returns the SDK's pending task without awaiting it, so any failure surfaces only when
		/// the caller awaits the result.
		/// </summary>
		public Task<ResponseModel<ExternalAdaptiveResponse>> GetNextItemAsync(string baseApiUri,
			ExternalAdaptiveRequestModel requestModel) {
			var apiClient = new ExternalAdaptiveApiClient(baseApiUri);

			var response =
				apiClient.NextItemCalculation.PostAsync<ExternalAdaptiveRequestModel, ExternalAdaptiveResponse>(requestModel);

			return response;
		}
	}
}
