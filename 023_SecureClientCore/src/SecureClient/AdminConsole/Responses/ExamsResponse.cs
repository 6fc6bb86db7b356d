/*
 * Carries the list of exams returned to the console, plus any errors from the base response.
 */
using System.Collections.Generic;
using System.Linq;
using SecureClient.AdminConsole.Models;

namespace SecureClient.AdminConsole.Responses
{
    public class ExamsResponse : SecureClientResponse
    {
        /// <summary>
        /// An empty sequence, rather than null, lets callers enumerate Exams without checking.
        /// </summary>
        public ExamsResponse()
        {
            Exams = Enumerable.Empty<ExamDto>();
        }

        [Newtonsoft.Json.JsonProperty("exams")]
        public IEnumerable<ExamDto> Exams { get; set; }
    }
}
