/*
 * Defines the contract for an exam result as ExamResult implements it. TotalMark, IgnoredItemList,
 * ExamPercentage, PassValue and CloseValue are get-only here. Code that holds only this interface
 * cannot set them, although ExamResult can.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Items.Results;
using Surpass.Common.Model.Sections.Interfaces;

namespace Surpass.Common.Model.Exams.Results.Interfaces
{
    public interface IExamResult
    {
        /// <summary>
        /// These are the legacy XML forms of the result; ExamResult marks both obsolete and limits
        /// them to storage.
        /// </summary>
        XElement ResultDataFull { get; set; }
        XElement ResultData { get; set; }
        List<ItemResult> ItemResults {get; set;}
        List<ISectionResult> SectionResults { get; set; }
        bool HumanMarkingRequired { get; set; }
        decimal? TotalMark { get; }
        decimal? CumulativeMark { get; set; }
        decimal? ScaleScore { get; set; }
        decimal? OriginalScaleScore { get; set; }
        decimal? UserMark { get; set; }
        decimal? UserPercentage { get; set; }
        string Grade { get; set; }
        string OriginalGrade { get; set; }
        XDocument IgnoredItemList { get; }
        decimal ExamPercentage { get; }
        bool PassValue { get;}
        bool CloseValue { get;}
        decimal? PassMark { get; set; }
        /// <summary>
        /// Expressed with EPassLevelType, not EExamPassType.
        /// </summary>
        EPassLevelType PassLevelType { get; set; }

        IEnumerable<LearningOutcomeItem> LOItemResults { get; set; }
        decimal? UserTheta { get; set; }
    }
}
