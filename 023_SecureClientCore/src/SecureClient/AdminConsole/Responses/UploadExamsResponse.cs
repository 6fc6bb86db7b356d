/*
 * Collects exam upload results one at a time, alongside any errors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Models;

namespace SecureClient.AdminConsole.Responses
{
    public class UploadExamsResponse : SecureClientResponse
    {
        public UploadExamsResponse()
        {
            Exams = new List<ExamUploadDto>();
        }

        /// <summary>
        /// The private setter means items are added through AddExam or the list itself, never by
        /// replacing it.
        /// </summary>
        [JsonProperty(PropertyName = "exams")]
        public List<ExamUploadDto> Exams { get; private set; }

        public void AddExam(ExamUploadDto exam)
        {
            Exams.Add(exam);
        }
    }
}
