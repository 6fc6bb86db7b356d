/*
 * Base envelope for API replies that carries only the error list; its Order of 1 puts it after a
 * payload written with Order 0.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Surpass.ExternalAdaptive.ApiSdk.Models;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response
{
    [DataContract(Name = "response", Namespace = "")]
    public class BaseResponseModel : IResponseModel
    {
        [DataMember(Name = "errors", Order = 1)]
        public IEnumerable<ApiHttpError> Errors { get; set; }
    }
}
