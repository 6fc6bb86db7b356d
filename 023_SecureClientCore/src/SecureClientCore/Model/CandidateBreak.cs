using System.ComponentModel.DataAnnotations;
using System.Xml;
using System.Xml.Serialization;
using System;

namespace SecureClientCore.Model
{
    /// <summary>
    /// Deserialised by XmlSerializer from a candidateBreak element. Any child element that is
    /// missing leaves its int property at 0.
    /// </summary>
    [XmlRoot("candidateBreak")]
    public class CandidateBreak
    {
        //NODE NAMES
        public const string NODE_CANDIDATE_BREAK_STYLE = "candidateBreakStyle";
        /// <summary>
        /// These constants feed the XmlElement attributes, so renaming one changes the element name
        /// read and written.
        /// </summary>
        public const string NODE_SCHEDULED_BREAK_TYPE = "scheduledBreakType";
        public const string NODE_BREAK_POOLED_TIME = "breakPooledTime";
        public const string NODE_ORIGINAL_BREAK_POOLED_TIME = "originalBreakPooledTime";
        public const string NODE_MAXIMUM_NUMBER_OF_BREAKS_PER_SECTION = "maximumNumberOfBreaksPerSection";
        public const string NODE_ORIGINAL_MAXIMUM_NUMBER_OF_BREAKS_PER_SECTION = "originalMaximumNumberOfBreaksPerSection";
        public const string NODE_TOTAL_BREAK_TIME = "totalBreakTime";
        public const string NODE_ORIGINAL_TOTAL_BREAK_TIME = "originalTotalBreakTime";
        /// <summary>
        /// Read as an int, not a bool, so the XML must hold a number; text like "true" fails
        /// deserialisation.
        /// </summary>
        public const string NODE_IS_UNLIMITED_BREAKS = "isUnlimitedBreaks";

        #region XML POPULATED PROPERTIES

        /// <summary>
        /// Type of break (scheduled of unscheduled)
        /// </summary>
        [XmlElement(NODE_CANDIDATE_BREAK_STYLE)]
        public int CandidateBreakStyle { get; set; }

        /// <summary>
        /// Type of scheduled break (timed or pooled)
        /// </summary>
        [XmlElement(NODE_SCHEDULED_BREAK_TYPE)]
        public int ScheduledBreakType { get; set; }

        //Scheduled
        /// <summary>
        /// The total amount of time (in seconds) the candidate's allocated break time in a scheduled
        /// break scenario.
        /// </summary>
        [XmlElement(NODE_BREAK_POOLED_TIME)]
        public int BreakPooledTime { get; set; }

        /// <summary>
        /// Kept as its own element, so the original and current pooled time both round-trip.
        /// </summary>
        [XmlElement(NODE_ORIGINAL_BREAK_POOLED_TIME)]
        public int OriginalBreakPooledTime { get; set; }

        [XmlElement(NODE_MAXIMUM_NUMBER_OF_BREAKS_PER_SECTION)]
        public int MaximumNumberOfBreaksPerSection { get; set; }

        /// <summary>
        /// Same pairing as the pooled time: original and current break counts are stored side by
        /// side.
        /// </summary>
        [XmlElement(NODE_ORIGINAL_MAXIMUM_NUMBER_OF_BREAKS_PER_SECTION)]
        public int OriginalMaximumNumberOfBreaksPerSection { get; set; }

        //Unscheduled
        /// <summary>
        /// The total amount of time (in seconds) the candidate is allowed for unscheduled breaks.
        /// </summary>
        [XmlElement(NODE_TOTAL_BREAK_TIME)]
        public int TotalBreakTime { get; set; }

        /// <summary>
        /// Same pairing: original and current unscheduled allowance are stored side by side.
        /// </summary>
        [XmlElement(NODE_ORIGINAL_TOTAL_BREAK_TIME)]
        public int OriginalTotalBreakTime { get; set; }

        /// <summary>
        /// Whether unlimited timed breaks are allowed or not
        /// </summary>
        [XmlElement(NODE_IS_UNLIMITED_BREAKS)]
        public int IsUnlimitedBreaks { get; set; }
        #endregion
    }
}
