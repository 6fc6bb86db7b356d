/*
 * Contract for fetching a section's item pool, with the language code and form version both
 * optional and null by default.
 */
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response;

namespace Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces 
{
    public interface IItemPoolResourceController
    {
        ResponseModel<TResult> Get<TResult>(int testFormId, int sectionId, string languageCode = null, int? testFormVersion = null);
    }
}
