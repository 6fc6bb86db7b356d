/*
 * Collects the outcome of each uploaded exam plus the shared errors. Exams has a private setter
 * and starts as an empty list, so callers add entries through AddExam.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Models;

namespace SecureClient.AdminConsole.Responses
{
    public class UploadExamsResponse : SecureClientResponse
    {
        [JsonProperty(PropertyName = "exams")]
        public List<ExamUploadDto> Exams { get; private set; }

        public UploadExamsResponse() : base()
        {
            Exams = new List<ExamUploadDto>();
        }

        public void AddExam(ExamUploadDto exam)
        {
            Exams.Add(exam);
        }

    }
}
