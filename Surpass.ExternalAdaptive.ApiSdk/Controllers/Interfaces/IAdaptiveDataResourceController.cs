/*
 * Contract for fetching one section's adaptive data, with the form version optional and null by
 * default.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces
{
    public interface IAdaptiveDataResourceController
    {
        ResponseModel<TResult> Get<TResult>(int testFormId, int sectionId, int? testFormVersion = null);
    }
}
