/*
 * Wraps a list of exams together with the shared error list. Exams starts as an empty sequence
 * rather than null, so callers can enumerate it without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Models;

namespace SecureClient.AdminConsole.Responses
{
    public class ExamsResponse : SecureClientResponse
    {
        public ExamsResponse() : base()
        {
            Exams = Enumerable.Empty<ExamDto>();
        }

        [JsonProperty("exams")]
        public IEnumerable<ExamDto> Exams { get; set; }
    }
}
