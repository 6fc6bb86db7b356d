using System.Collections.Generic;
using System.Xml.Linq;

using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.BusinessLogic.Marking.ExamMarking.Rescoring;
using Surpass.BusinessLogic.Marking.ExamMarking.SectionPool;
using Surpass.Common.Model.Exams;
using Surpass.Common.Model.Exams.Grading;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Exams.Rounding;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    /// <summary>
    /// Bundle of settings read by exam marking. TestScoringProvider builds one with only
    /// ScaleScoreMappings and IrtSettings set, so the other properties may be null or default.
    /// </summary>
    public class MarkingSpecification
    {
        public ExamRescoringRule ExamRescoringRule { get; set; }

        public ScaleScoreType ScaleScoreType { get; set; }

        /// <summary>
        /// Marking specification to score exam to required scale score mappings
        /// </summary>
        public List<ScaleScoreItem> ScaleScoreMappings { get; set; }

        /// <summary>
        /// Marking specification to score exam to required grade boundaries
        /// </summary>
        public GradeBoundaries GradeBoundaries { get; set; }

        /// <summary>
        /// Marking specification to score exam to required learning outcome
        /// </summary>
        public LearningOutcome LearningOutcome { get; set; }

        public EExamMarkingMethodolgy MarkingMethodology { get; set; }

        public decimal PassPercentage { get; set; }

        public XElement ItemResponses { get; set; }

        /// <summary>
        /// Marking specification rounding information setting in case in case it is set. 
        /// </summary>
        public RoundingSettings RoundingSettings { get; set; }
        public IrtSettings IrtSettings { get; set; }

        public ExamFormPoolInfo SectionPoolInfo { get; set; }

    }
}
