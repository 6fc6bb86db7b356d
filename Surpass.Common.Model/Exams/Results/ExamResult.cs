/*
 * Holds the outcome of one exam attempt. It keeps legacy XML copies of the result, item and
 * section results, marks, percentages, grades, the pass and close flags, the pass mark and its
 * type, learning outcome results and theta. Every member is a plain auto-property, so nothing here
 * computes or checks values. The nullable marks stay null until a caller assigns them.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Exams.Results.Interfaces;
using Surpass.Common.Model.Items.Results;
using Surpass.Common.Model.Sections.Interfaces;

namespace Surpass.Common.Model.Exams.Results
{
    public class ExamResult : IExamResult
    {
        /// <summary>
        /// Marked obsolete with a message, so each use raises a warning; the message limits the
        /// property to storing XML in the database.
        /// </summary>
        [System.Obsolete("Legacy property, please only use this to store xml in the db. Do not run queries on this.")]
        public XElement ResultDataFull
        {
            get;
            set;
        }

        [System.Obsolete("Legacy property, please only use this to store xml in the db. Do not run queries on this.")]
        public XElement ResultData { get; set; }
        public List<ItemResult> ItemResults { get; set; }
        public List<ISectionResult> SectionResults { get; set; }
        public bool HumanMarkingRequired { get; set; }
        public decimal? TotalMark { get; set; }
        public decimal? CumulativeMark { get; set; }
        public decimal? ScaleScore { get; set; }
        public decimal? OriginalScaleScore { get; set; }
        public decimal? UserMark { get; set; }
        public decimal? UserPercentage { get; set; }
        public string OriginalGrade { get; set; }
        public string Grade { get; set; }
        public XDocument IgnoredItemList { get; set; }
        public decimal ExamPercentage { get; set; }
        public bool PassValue { get; set; }
        public bool CloseValue { get; set; }
        public EPassLevelType PassLevelType { get; set; }
        public decimal? PassMark { get; set; }

        public IEnumerable<LearningOutcomeItem> LOItemResults { get; set; }
        public decimal? UserTheta { get; set; }
    }
}
