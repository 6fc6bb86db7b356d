using System.Collections.Generic;
using System.Runtime.Serialization;
using Surpass.ExternalAdaptive.ApiSdk.Models;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response
{
    /// <summary>
    /// A base response model object as returned by the API
    /// </summary>
    [DataContract(Name = "response", Namespace = "")]
    public class BaseResponseModel : IResponseModel
    {
        /// <summary>
        /// Enumeration of any errors that occurred while processing
        /// </summary>
        [DataMember(Name = "errors", Order = 1)]
        public IEnumerable<ApiHttpError> Errors { get; set; }
    }

    /// <summary>
    /// A typed response model object as returned by the API
    /// </summary>
    [DataContract(Name = "response", Namespace = "")]
    public class ResponseModel<T> : BaseResponseModel
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ResponseModel()
        {
        }

        /// <summary>
        /// Sets the result value to the supplied value
        /// </summary>
        /// <param name="response"></param>
        public ResponseModel(T response)
        {
            // This constructor wraps an already computed result. Neither constructor sets Errors,
            // so it stays null until assigned or read from a reply.
            Response = response;
        }

        /// <summary>
        /// The result of the operation
        /// </summary>
        [DataMember(Name = "response", Order = 0)]
        public T Response { get; set; }
    }
}
