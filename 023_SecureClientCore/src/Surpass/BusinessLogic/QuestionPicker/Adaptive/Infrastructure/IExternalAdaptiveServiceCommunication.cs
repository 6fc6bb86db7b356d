using System.Threading.Tasks;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Infrastructure
{
    /// <summary>
    /// Will be used to send and receive data from External Adaptive Service
    /// </summary>
    internal interface IExternalAdaptiveServiceCommunication
    {
        /// <summary>
        /// Synchronous counterpart of GetNextItemAsync; both take the same token and request and
        /// return the same wrapped response.
        /// </summary>
        ResponseModel<ExternalAdaptiveResponse> GetNextItem(string securityToken, ExternalAdaptiveRequestModel request);

        Task<ResponseModel<ExternalAdaptiveResponse>> GetNextItemAsync(string securityToken,
            ExternalAdaptiveRequestModel request);
    }
}
