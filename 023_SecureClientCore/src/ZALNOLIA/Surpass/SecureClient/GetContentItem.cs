/*
 * Holds a content item request for Newtonsoft.Json, with attributes that map short JSON keys such
 * as "iid", "tk" and "iv" to item, token and version properties. Every property is a string,
 * including IsHtmlCompatible.
 */
using Newtonsoft.Json;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class GetContentItem
    {
        [JsonProperty("iid")] // item id
        public string ItemId { get; set; }
        [JsonProperty("tk")] // Token 
        public string Token { get; set; }
        [JsonProperty("iv")] // Version
        public string ItemVersion { get; set; }
        [JsonProperty("file")]
        public string File { get; set; }
        [JsonProperty("suffix")]
        public string Suffix { get; set; }
        [JsonProperty("isHtmlCompatible")]
        public string IsHtmlCompatible { get; set; }
        [JsonProperty("sid")] // Style Profile Id
        public string StyleProfileId { get; set; }
        /// <summary>
        /// The properties from here on have no JsonProperty attribute, so Json.NET uses their
        /// property names as JSON keys.
        /// </summary>
        public string DocumentId { get; set; }
        public string ExamSessionId { get; set; }
        public string FileId { get; set; }
        public string ManageUploadId { get; set; }       


    }


}
