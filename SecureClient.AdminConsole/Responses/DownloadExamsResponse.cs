/*
 * Progress report for a batch exam download. The exams service sets TotalCount up front and
 * re-sends the object after each exam with CurrentCount raised and the keycode added. It sends it
 * once more with Message set to "success".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SecureClient.AdminConsole.Responses
{
    public class DownloadExamsResponse : SecureClientResponse
    {
        public DownloadExamsResponse() : base()
        {
            DownloadedKecodes = new List<string>();
        }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
        [JsonProperty(PropertyName = "totalCount")]
        public int TotalCount { get; set; }
        [JsonProperty(PropertyName = "currentCount")]
        public int CurrentCount { get; set; }
        [JsonProperty(PropertyName = "keyCodes")]
        public ICollection<string> DownloadedKecodes { get; set; }
    }
}
