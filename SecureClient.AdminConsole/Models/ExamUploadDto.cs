/*
 * Holds the result of uploading one exam, with each property bound to a camel-case JSON key. The
 * exams service builds one of these from each exam element in the server's upload reply.
 */
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Models
{
    public class ExamUploadDto
    {
        [JsonProperty(PropertyName = "keycode")]
        public string Keycode { get; set; }

        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        /// <summary>
        /// Converted with Convert.ToInt32 from the errorCode attribute text, so that text must be
        /// numeric.
        /// </summary>
        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty(PropertyName = "examName")]
        public string ExamName { get; set; }

        [JsonProperty(PropertyName = "qualificationName")]
        public string QualificationName { get; set; }

        [JsonProperty(PropertyName = "candidateName")]
        public string CandidateName { get; set; }

        /// <summary>
        /// Holds the exam element's inner text, not one of its attributes.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
