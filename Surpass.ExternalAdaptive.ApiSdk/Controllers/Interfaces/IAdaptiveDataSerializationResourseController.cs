/*
 * Contract for posting any input to the serialization endpoint and reading a
 * ResponseModel<TResult> back.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces
{
    public interface IAdaptiveDataSerializationResourseController
    {
        ResponseModel<TResult> Serialize<TInput, TResult>(TInput input);
    }
}
