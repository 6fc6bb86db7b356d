/*
 * JSON data object for one exam, with properties mapped to camel-case names by Newtonsoft.Json.
 * Start and end times are kept as raw strings and converted only when read. The stored value is
 * taken as a whole number of minutes and shown as HH:mm, and a blank value gives 00:00 or 23:59.
 * Because serialization uses the getters, writing the object out gives the formatted time, not the
 * stored minute count.
 */
#region Using Directives

using Newtonsoft.Json;

using SecureClientCore.Utility;

using System;
using System.ComponentModel;

#endregion

namespace SecureClient.AdminConsole.Models
{
	public class ExamDto
    {
		/// <summary>
		/// Hold whatever string was set, expected to be an integer minute count; nothing is checked
		/// on set.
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
        /// DefaultValue affects Newtonsoft only under its DefaultValueHandling settings; it does
        /// not set the property, so Pin stays null until assigned.
        /// </summary>
        [JsonProperty(PropertyName = "pin")]
        [DefaultValue("")]
        public string Pin { get; set; }

        [JsonProperty(PropertyName = "examName")]
        [DefaultValue("")]
        public string ExamName { get; set; }

        [JsonProperty(PropertyName = "centreName")]
        public string CentreName { get; set; }

        [JsonProperty(PropertyName = "qualificationName")]
        [DefaultValue("")]
        public string QualificationName { get; set; }

        [JsonProperty(PropertyName = "startDate")]
        [DefaultValue("")]
        public string StartDate { get; set; }

        [JsonProperty(PropertyName = "endDate")]
        [DefaultValue("")]
        public string EndDate { get; set; }

        [JsonProperty(PropertyName = "startTime")]
        public string StartTime
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_startTime))
				{
					return "00:00";
				}

				// Example: "570" gives 9 hours 30 minutes, the string "9 : 30", then "09:30". A
				// value that is not numeric makes Convert.ToInt32 throw, and TimeSpan.Hours drops
				// whole days, so 1500 reads as 01:00.
				var time = TimeSpan.FromMinutes(Convert.ToInt32(_startTime));
				// Hours and minutes are not zero-padded here; the HH:mm format below adds the
				// padding.
				var timeString = string.Format("{0} : {1}", time.Hours, time.Minutes);
				return DateTime.Parse(timeString).ToString("HH:mm");
			}
			set { _startTime = value; }
		}

		[JsonProperty(PropertyName = "endTime")]
        public string EndTime
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_endTime))
				{
					// Paired with the 00:00 start default, an exam with no times covers the whole
					// day.
					return "23:59";
				}

				var time = TimeSpan.FromMinutes(Convert.ToInt32(_endTime));
				var timeString = string.Format("{0} : {1}", time.Hours, time.Minutes);
				return DateTime.Parse(timeString).ToString("HH:mm");
			}

			set { _endTime = value; }
		}

        [JsonProperty(PropertyName = "candidateName")]
        public string CandidateName { get; set; }

        [JsonProperty(PropertyName = "candidateRef")]
        public string CandidateRef { get; set; }

        [JsonProperty(PropertyName = "uln")]
        [DefaultValue("")]
        public string Uln { get; set; }

        /// <summary>
        /// Nullable, so a missing duration stays null instead of becoming zero.
        /// </summary>
        [JsonProperty(PropertyName = "duration")]
        public int? Duration { get; set; }

        [JsonProperty(PropertyName = "requiresHumanMarking")]
        public bool RequiresHumanMarking { get; set; }
    }
}
