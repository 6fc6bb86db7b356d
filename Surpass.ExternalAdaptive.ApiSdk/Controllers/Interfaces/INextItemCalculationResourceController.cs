/*
 * Contract for the next item calculation call, offered both as a blocking Post and as a PostAsync
 * that returns a Task.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using System.Threading.Tasks;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces
{
    public interface INextItemCalculationResourceController
    {
        ResponseModel<TResult> Post<TInput, TResult>(TInput input);

        Task<ResponseModel<TResult>> PostAsync<TInput, TResult>(TInput input);
    }
}
