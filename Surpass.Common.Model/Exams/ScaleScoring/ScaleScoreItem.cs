/*
 * One row of a scale table, pairing a raw score with its scale score. TagScore is optional and
 * stays null unless assigned.
 */
using System;
using Surpass.Common.Model.Exams.ScaleScoring.Interfaces;

namespace Surpass.Common.Model.Exams.ScaleScoring
{
    [Serializable]
    public class ScaleScoreItem : IScaleScoreItem
    {
        /// <summary>
        /// Leaves both scores at zero.
        /// </summary>
        public ScaleScoreItem()
        {
            
        }

        public ScaleScoreItem(decimal rawScore, decimal scaleScore)
        {
            RawScore = rawScore;
            ScaleScore = scaleScore;
        }

        public decimal RawScore { get; set; }
        public decimal ScaleScore { get; set; }
        public decimal? TagScore { get; set; }
    }
}
