/*
 * Holds a test's scoring setup: scaled score minimum and maximum, grade scores, scale score type,
 * pass type and scoring for each section.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models
{
    using System.Collections.Generic;
    using Surpass.Common.Model.Exams.Enums;
    using Surpass.Common.Model.Exams.ScaleScoring;

    public class TestScoring
    {
        public ScaledScore Min { get; set; }

        public ScaledScore Max { get; set; }

        public List<GradeScore> Grades { get; set; }

        public ScaleScoreType ScaleScoreType { get; set; }

        public EExamPassType PassType { get; set; }

        public List<SectionScoring> Sections { get; set; }
    }
}
