/*
 * Contract for posting a test simulation request, where the response wraps a sequence of TResult
 * rather than one value.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;
using System.Collections.Generic;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces
{
    public interface ISimulateTestResourceController
    {
        ResponseModel<IEnumerable<TResult>> Post<TInput, TResult>(TInput input);
    }
}
