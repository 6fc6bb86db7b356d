/*
 * Contract for responses that carry a settable sequence of ApiHttpError values.
 */
using Surpass.ExternalAdaptive.ApiSdk.Models;
using System.Collections.Generic;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response
{
    public interface IResponseModel
    {
        IEnumerable<ApiHttpError> Errors { get; set; }
    }
}
