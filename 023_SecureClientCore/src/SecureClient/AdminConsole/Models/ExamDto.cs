/*
 * Carries one exam record as deserialized by Newtonsoft.Json, mostly plain strings mapped from
 * camel-case keys. StartTime and EndTime keep the raw text in backing fields and, on read, convert
 * it from a count of minutes into an HH:mm clock time.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

using SecureClientCore.Utility;


namespace SecureClient.AdminConsole.Models
{
    public class ExamDto
    {
        /// <summary>
        /// Raw minute counts as received; the getters below turn them into clock text.
        /// </summary>
        private string _startTime;
        private string _endTime;

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "keycode")]
        public string Keycode { get; set; }

        [JsonProperty(PropertyName = "state")]
        public EExamStates State { get; set; }

        /// <summary>
        /// DefaultValue only matters when the serializer's DefaultValueHandling setting uses it;
        /// otherwise a missing key leaves the property null.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "pin")]
        public string Pin { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "examName")]
        public string ExamName { get; set; }

        [JsonProperty(PropertyName = "centreName")]
        public string CentreName { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "qualificationName")]
        public string QualificationName { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "startDate")]
        public string StartDate { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "endDate")]
        public string EndDate { get; set; }

        [JsonProperty(PropertyName = "startTime")]
        public string StartTime
        {    
            get 
            { 
            
                // A missing or blank start reads as the start of the day.
                if (string.IsNullOrWhiteSpace(_startTime))
                {
                    return "00:00";
                }

                // Example: "615" gives a span of 10 hours 15 minutes, which is formatted as
                // "10:15" and rendered as "10:15". Non-numeric text makes Convert.ToInt32 throw,
                // and Hours drops any whole days.
                TimeSpan span = TimeSpan.FromMinutes(Convert.ToInt32(_startTime));
                DateTime fromMinutes = DateTime.Parse(string.Format("{0}:{1}", span.Hours, span.Minutes));

                return fromMinutes.ToString("HH:mm");
            }

            set
            {
                _startTime = value;
            }
        }

        [JsonProperty(PropertyName = "endTime")]
        public string EndTime
        {
            get
            {
                // A missing or blank end reads as the last minute of the day, pairing with the
                // 00:00 start default.
                if (string.IsNullOrWhiteSpace(_endTime))
                {
                    return "23:59";
                }

                TimeSpan span = TimeSpan.FromMinutes(Convert.ToInt32(_endTime));
                DateTime fromMinutes = DateTime.Parse(string.Format("{0}:{1}", span.Hours, span.Minutes));

                return fromMinutes.ToString("HH:mm");
            }

            set
            {
                _endTime = value;
            }
        }

        [JsonProperty(PropertyName = "candidateName")]
        public string CandidateName { get; set; }

        [JsonProperty(PropertyName = "candidateRef")]
        public string CandidateRef { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "uln")]
        public string Uln { get; set; }

        [JsonProperty(PropertyName = "duration")]
        public int? Duration { get; set; }

        [JsonProperty(PropertyName = "requiresHumanMarking")]
        public bool RequiresHumanMarking { get; set; }
    }
}
