/*
 * Wraps a typed payload under the key "response" next to the inherited error list, with the
 * payload written first.
 */
using System.Runtime.Serialization;
using Surpass.ExternalAdaptive.ApiSdk.Models;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.Response
{
    [DataContract(Name = "response", Namespace = "")]
    public class ResponseModel<T> : BaseResponseModel
    {
        /// <summary>
        /// Lets a deserializer create the envelope first and fill Response afterwards.
        /// </summary>
        public ResponseModel()
        {
            
        }

        public ResponseModel(T response)
        {
            Response = response;
        }

        [DataMember(Name = "response", Order = 0)]
        public T Response { get; set; }
    }
}
