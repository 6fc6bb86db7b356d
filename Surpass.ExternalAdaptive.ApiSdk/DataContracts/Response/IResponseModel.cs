using System.Collections.Generic;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response
{
    public interface IResponseModel
    {
        IEnumerable<Models.ApiHttpError> Errors { get; set; }
    }
}
