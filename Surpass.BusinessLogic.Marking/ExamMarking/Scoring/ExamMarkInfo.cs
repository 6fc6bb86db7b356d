/*
 * Carries an exam's total mark and its per-section mark records; TestScoringProvider gets one from
 * ExamMarker.GetTotalMark.
 */
using System.Collections.Generic;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    internal class ExamMarkInfo
    {
        public decimal TotalMark { get; }
        public List<SectionMarkInfo> Sections { get; }

        public ExamMarkInfo(decimal totalMark, List<SectionMarkInfo> sections)
        {
            TotalMark = totalMark;
            Sections = sections;
        }
    }
}
