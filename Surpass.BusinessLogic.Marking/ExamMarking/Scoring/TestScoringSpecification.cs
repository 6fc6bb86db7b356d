using System.Collections.Generic;

using Surpass.Common.Model.Exams.Rounding;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring
{
    public class TestScoringSpecification
    {
        public ScaleScoreType ScaleScoreType { get; set; }
        /// <summary>
        /// Marking specification to score exam to required scale score mappings
        /// </summary>
        public List<ScaleScoreItem> ScaleScoreMappings { get; set; }
        /// <summary>
        /// Default decimal places for percentages, used unless RoundingSettings supplies custom
        /// places.
        /// </summary>
        public int PercentageRoundingDecimalPlaces { get; set; }
        /// <summary>
        /// Marking specification rounding information setting in case in case it is set. 
        /// </summary>
        public RoundingSettings RoundingSettings { get; set; }
    }
}
