/*
 * Contract for posting a reporting request and reading a ResponseModel<TResult> back.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces
{
    public interface IReportingResourceController
    {
        ResponseModel<TResult> Post<TInput, TResult>(TInput input);
    }
}
