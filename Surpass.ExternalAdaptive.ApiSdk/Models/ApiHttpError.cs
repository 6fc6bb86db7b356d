/*
 * One entry in a reply's error list, made of a numeric code and a message, written in that order.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.Models
{
    [DataContract(Name = "error", Namespace = "")]
    public class ApiHttpError
    {
        /// <summary>
        /// Lets deserializers create the object before setting its properties.
        /// </summary>
        public ApiHttpError()
        {
        }

        public ApiHttpError(int code, string message)
        {
            ErrorCode = code;
            Message = message;
        }

        [DataMember(Name = "errorCode", Order = 1)]
        public int ErrorCode { get; set; }

        [DataMember(Name = "message", Order = 2)]
        public string Message { get; set; }
    }
}
